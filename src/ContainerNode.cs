/*
 * Selects one child from a collection tied to an element target. When its index is unset, it
 * borrows the resolved child and target from a container reached through its parent, which is a
 * NodeChain or a ResourceNode2. SetTarget builds or tears down the child collection and pins the
 * index, and ResetState returns the node to inheriting. Equality and font lookups use these
 * resolved values, not the raw fields.
 */
using System;

internal sealed class ContainerNode : NodeBase2, FontContainer
{
	public ContainerNode()
	{
		chn = null;
		this.children = null;
		this.index = null;
	}

	internal ChildCollection GetChildren()
	{
		return this.children;
	}

	internal bool HasNoIndex()
	{
		return this.index == null;
	}

	/// <summary>
	/// True when an index was set but no target attached, so ResolveChild returns null without
	/// consulting the parent.
	/// </summary>
	internal bool IsUnboundState()
	{
		return this.index != null && chn == null;
	}

	public bool HasContent()
	{
		return this.ResolveTarget() != null;
	}

	/// <summary>
	/// The stored index (0 when unset) is used only when no child resolves, directly or through the
	/// parent.
	/// </summary>
	public int GetIndexValue()
	{
		ChildItem child = this.ResolveChild();
		if (child == null)
		{
			return this.index.GetValueOrDefault();
		}
		return child.imk();
	}

	public void SetIndex(int value)
	{
		// Accepts 0 through 8 inclusive; for example 9 or -1 throws.
		if (value < 0 || value > 8)
		{
			throw new IndexOutOfRangeException(StringLookup.Z(-1718256504));
		}
		this.index = new int?(value);
	}

	public ChildItem ResolveChild()
	{
		// A null index means inheritance: the lookup goes to the container reached from the
		// parent, which may itself inherit, so the walk repeats up the chain.
		if (this.index == null)
		{
			if (base.Z() is NodeChain)
			{
				NodeChain chain = (NodeChain)base.Z();
				if (chain.hdc().hps() != null && chain.hdc().hps().jxs().HasContent())
				{
					return chain.hdc().hps().jxs().ResolveChild();
				}
			}
			else if (base.Z() is ResourceNode2)
			{
				ResourceNode2 resource = (ResourceNode2)base.Z();
				if (resource.Z() != null && resource.Z().jxs().HasContent())
				{
					return resource.Z().jxs().ResolveChild();
				}
			}
			return null;
		}
		if (chn == null)
		{
			return null;
		}
		return this.children[this.index.GetValueOrDefault()];
	}

	public ElementTarget ResolveTarget()
	{
		if (this.index == null)
		{
			if (base.Z() is NodeChain)
			{
				NodeChain chain = (NodeChain)base.Z();
				if (chain.hdc().hps() != null && chain.hdc().hps().jxs().HasContent())
				{
					return chain.hdc().hps().jxs().ResolveTarget();
				}
			}
			else if (base.Z() is ResourceNode2)
			{
				ResourceNode2 resource = (ResourceNode2)base.Z();
				if (resource.Z() != null && resource.Z().jxs().HasContent())
				{
					return resource.Z().jxs().ResolveTarget();
				}
			}
			return null;
		}
		return chn as ElementTarget;
	}

	public void SetTarget(ElementTarget target)
	{
		// Setting the current target again is a no-op, so the child collection is not rebuilt.
		if (chn == target)
		{
			return;
		}
		Q8FgZ(target);
		// Clearing the target detaches every child before dropping the collection; a non-null
		// target always gets a fresh collection.
		if (target == null)
		{
			if (this.children != null)
			{
				foreach (ChildItem child in this.children)
				{
					((NodeBase2)child).Z((FontContainer)null);
				}
				this.children = null;
			}
		}
		else
		{
			this.children = new ChildCollection(this);
		}
		// Pins the index (unset becomes 0, otherwise unchanged), which ends inheritance from the
		// parent.
		this.index = new int?(this.index.GetValueOrDefault());
	}

	public override void ResetState()
	{
		base.ResetState();
		this.children = null;
		this.index = null;
	}

	public override bool Equals(object obj)
	{
		if (!(obj is ContainerNode))
		{
			return false;
		}
		if (this == obj)
		{
			return true;
		}
		ContainerNode other = (ContainerNode)obj;
		// Compares effective values, so two nodes inheriting the same child and target are equal
		// despite different stored fields.
		return this.GetIndexValue() == other.GetIndexValue() && (this.ResolveChild() == other.ResolveChild() || (this.ResolveChild() != null && this.ResolveChild().Equals(other.ResolveChild()))) && (this.ResolveTarget() == other.ResolveTarget() || (this.ResolveTarget() != null && this.ResolveTarget().Equals(other.ResolveTarget())));
	}

	internal override NodeBase2 CloneFor(CloneContext context)
	{
		ContainerNode clone = new ContainerNode();
		if (chn != null)
		{
			// SetTarget makes the clone's index non-null and builds a new collection, so the
			// collection is replaced by a copy and the index restored afterwards.
			clone.SetTarget((ElementTarget)context.Z(chn));
			clone.children = new ChildCollection(this.children, clone);
		}
		clone.index = this.index;
		return clone;
	}

	internal ContainerNode Clone()
	{
		ContainerNode clone = new ContainerNode();
		if (chn != null)
		{
			// Unlike CloneFor, the clone shares the resolved target instead of mapping it through
			// a context.
			clone.SetTarget(this.ResolveTarget());
			clone.children = new ChildCollection(this.children, clone);
		}
		clone.index = this.index;
		return clone;
	}

	internal override void Propagate()
	{
		if (this.children != null)
		{
			foreach (ChildItem child in this.children)
			{
				child.Q8Fgu();
			}
		}
	}

	DocumentModel FontContainer.x8FgZ()
	{
		return this.hmp();
	}

	T FontContainer.x8FgZ<T>(NodeBase2 node, ResolveFunc<T> resolve, object[] args)
	{
		T result;
		// The target answers first; when it can't, only ElementStyle and FormContent nodes fall
		// back to the document model, and all others get default(T).
		if (this.ResolveTarget() != null && this.ResolveTarget().W8Fgu<T>(node, resolve, out result, args))
		{
			return result;
		}
		if (!(node is ElementStyle) && !(node is FormContent))
		{
			return default(T);
		}
		return this.hmp().y<T>(node, resolve, args);
	}

	bool? FontContainer.x8FgZ(NodeBase2 node, ResolveFunc<bool?> resolve, object[] args)
	{
		return ((FontContainer)this).x8FgZ<bool?>(node, resolve, args);
	}

	internal bool TryResolve<T>(NodeBase2 node, ResolveFunc<T> resolve, out T result, object[] args)
	{
		result = default(T);
		// The object to resolve against depends on the node kind: imm() for FormContent, iml() for
		// ElementStyle, the child itself otherwise. The delegate is tried first, then the target.
		if (this.HasContent())
		{
			NodeBase2 q;
			if (node is FormContent)
			{
                q = this.ResolveChild().imm();
            }
			else if (node is ElementStyle)
			{
                q = this.ResolveChild().iml();
            }
			else
			{
                q = this.ResolveChild();
            }
			if (resolve(q, out result, args))
			{
				return true;
			}
			if (this.ResolveTarget().W8Fgu(q, resolve, out result, args))
			{
				return true;
			}
		}
		return false;
	}

	private ChildCollection children;

	private int? index;
}
