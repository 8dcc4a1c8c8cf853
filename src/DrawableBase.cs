/*
 * Base for drawable document nodes that render themselves through the abstract Render. It holds a
 * style, a command container, rotation, flip, state and text, and keeps two-way links to the style
 * and container. Style lookups fall back from the node's own style to the nearest NodeChain
 * ancestor when the node is a root, then to the document-level resolver. Nested nodes resolve
 * edits through their top-most parent group.
 */
using System;
#pragma warning disable 1591

// ReSharper disable All

internal abstract class DrawableBase : NavigableNode, FontContainer, xk, IPdfElement
{
	private ElementStyle resources;

	private Uri baseUri;

	private IShapeCommand container;

	private double rotation;

	private pk flip;

	private tk state;

	private string text;

	internal abstract void Render(RenderTarget target, RenderState renderState, Dimensions size, RenderOptions options);

	protected DrawableBase(DocumentModel model, IShapeCommand command)
		: base(model)
	{
		// State is created before Container is called, because Container's checks call IsRoot,
		// which reads gti().
		state = new tk((xk)this);
		this.baseUri = null;
		this.Container(command);
		this.Resources(new ElementStyle());
	}

	public ElementStyle Resources()
	{
		return resources;
	}

	/// <summary>
	/// A null style throws, and setting the current style is a no-op. Otherwise the old style is
	/// detached with Z(null) before the new one is attached to this node, so a style is bound to at
	/// most one node through this setter.
	/// </summary>
	public void Resources(ElementStyle style)
	{
		if (style == null)
		{
			throw new ArgumentNullException();
		}
		if (style == resources)
		{
			return;
		}
		if (resources != null)
		{
			((NodeBase2)resources).Z((FontContainer)null);
		}
		((NodeBase2)style).Z((FontContainer)this);
		resources = style;
	}

	public Uri BaseUri()
	{
		return baseUri;
	}

	public void BaseUri(Uri value)
	{
		baseUri = value;
	}

	public Sk GetParentGroup()
	{
		if (gti() is Sk)
		{
			return (Sk)gti();
		}
		return null;
	}

	public bool IsRoot()
	{
		return GetParentGroup() == null;
	}

	public IShapeCommand Container()
	{
		return container;
	}

	/// <summary>
	/// A command is rejected when its Z() is already non-null. A nested node accepts only a
	/// DeferredKind command, while a root with a non-null gti() rejects one. After these checks,
	/// the command is linked back to this node.
	/// </summary>
	public void Container(IShapeCommand command)
	{
		if (command == null)
		{
			throw new ArgumentNullException();
		}
		if (command.Z() != null)
		{
			throw new InvalidOperationException(StringLookup.Z(-1718265628));
		}
		if (!IsRoot() && !(command is DeferredKind))
		{
			throw new InvalidOperationException(StringLookup.Z(-1718265702));
		}
		if (IsRoot() && gti() != null && command is DeferredKind)
		{
			throw new InvalidOperationException(StringLookup.Z(-1718266043));
		}
		container = command;
		command.Z(this);
	}

	public double Rotation()
	{
		return rotation;
	}

	/// <summary>
	/// Normalises the angle into the range from 0 inclusive to 360 exclusive by whole turns. For
	/// example, -90 becomes 270 and 725 becomes 5.
	/// </summary>
	public void Rotation(double angle)
	{
		while (angle < 0.0)
		{
			angle += 360.0;
		}
		while (angle >= 360.0)
		{
			angle -= 360.0;
		}
		rotation = angle;
	}

	public pk Flip()
	{
		return flip;
	}

	public void Flip(pk value)
	{
		flip = value;
	}

	public tk State()
	{
		return state;
	}

	internal void State(tk value)
	{
		state = value;
	}

	public string Text()
	{
		return text;
	}

	public void Text(string value)
	{
		text = value;
	}

	PageDirection IPdfElement.GetPageDirection()
	{
		return ((Ik)Container()).u();
	}

	yW IPdfElement.GetLayoutInfo()
	{
		return ((Ik)Container()).gzk();
	}

	CW IPdfElement.GetContentInfo()
	{
		return ((Ik)Container()).gzl();
	}

	public DrawableBase Copy(bool deep)
	{
		DrawableBase copy = (DrawableBase)E8FgZ(deep);
		// The copy's base URI is taken from jpr() rather than from this node's field, and it
		// becomes null when jpr() is null.
		copy.BaseUri(jpr()?.gzg());
		return copy;
	}

	void xk.xkFgZ(tk value)
	{
		state = value;
	}

	/// <summary>
	/// The style is cloned rather than shared, because Resources re-binds a style to its owner. The
	/// state is rebuilt through tkFgZ so it is bound to the copy and not to the source.
	/// </summary>
	protected virtual void CopyFrom(DrawableBase source)
	{
		this.Resources(source.Resources().jio());
		this.Container(Container().OkFgZ());
		this.Rotation(source.Rotation());
		this.Flip(source.Flip());
		this.State(source.State().tkFgZ((xk)this));
	}

	protected virtual void CopyFrom(DrawableBase source, CloneContext context)
	{
		this.Resources((ElementStyle)source.Resources().Q8FgZ(context));
		this.Container(Container().OkFgZ());
		this.Rotation(source.Rotation());
		this.Flip(source.Flip());
		this.State(source.State().tkFgZ((xk)this));
	}

	/// <summary>
	/// A nested node forwards a non-drawable target to its top-most parent group. It climbs
	/// GetParentGroup until that returns null, then builds a fresh EditContext rooted there that
	/// carries over context.Z().
	/// </summary>
	internal override EditResult ResolveFromRoot(Document2 node, EditContext context)
	{
		if (!IsRoot())
		{
			if (node is DrawableBase)
			{
				return base.ResolveFromRoot(node, context);
			}
			DrawableBase root = GetParentGroup();
			while (root.GetParentGroup() != null)
			{
				root = root.GetParentGroup();
			}
			return root.ResolveFromRoot(node, new EditContext((Document2)root, context.Z()));
		}
		return base.ResolveFromRoot(node, context);
	}

	/// <summary>
	/// Lookup order is the style's jie() first, then, for a root only, the first NodeChain ancestor
	/// found by walking gti(). Any case not handled by these falls back to the document-level
	/// resolver.
	/// </summary>
	T1 FontContainer.x8FgZ<T1>(NodeBase2 style, ResolveFunc<T1> resolver, object[] args)
	{
		if ((style as ElementStyle).jie() != null && (style as ElementStyle).jie().W8Fgu<T1>(style, resolver, out var value, args))
		{
			return value;
		}
		if (IsRoot())
		{
			Document2 ancestor = gti();
			while (ancestor != null && !(ancestor is NodeChain))
			{
				ancestor = ancestor.gti();
			}
			if (ancestor is NodeChain)
			{
				return ((FontContainer)ancestor).x8FgZ<T1>(style, resolver, args);
			}
		}
		return ((Document2)this).Z().y<T1>(style, resolver, args);
	}

	bool? FontContainer.x8FgZ(NodeBase2 style, ResolveFunc<bool?> resolver, object[] args)
	{
		// A true from the document-level value wins at once. Otherwise the style's value and a
		// root's NodeChain value are combined with XOR, so both true yields false. The result is
		// never null.
		if (resolver(((Document2)this).Z().hqk(), out var own, args) && own.GetValueOrDefault())
		{
			return true;
		}
		bool result = false;
		if ((style as ElementStyle).jie() != null && (style as ElementStyle).jie().W8Fgu<bool?>(style, resolver, out var styled, args))
		{
			result = styled.GetValueOrDefault();
		}
		if (IsRoot())
		{
			Document2 ancestor = gti();
			while (ancestor != null && !(ancestor is NodeChain))
			{
				ancestor = ancestor.gti();
			}
			if (ancestor is NodeChain)
			{
				result ^= (ancestor as NodeChain).Z(style, resolver, args);
			}
		}
		return result;
	}

	internal void ApplyRotationAndFlip(RenderOptions transform, Dimensions size, bool applyRotation, bool applyFlip)
	{
		if (applyRotation && Rotation() != 0.0)
		{
			// Rotation is skipped at exactly zero and is applied around the point at half of
			// size.u() and half of size.Z().
			transform.Z(Rotation(), new PointPosition(size.u() / 2.0, size.Z() / 2.0));
		}
		if (applyFlip)
		{
			if (Flip() == pk.Both || Flip() == pk.Horizontal)
			{
				// This matrix negates x and shifts by size.u(), so x=0 maps to u and x=u maps to
				// 0, keeping the mirrored content in the same box. Both applies this and the
				// vertical counterpart below.
				transform.Z(new RenderOptions(-1.0, 0.0, 0.0, 1.0, size.u(), 0.0), false);
			}
			if (Flip() == pk.Both || Flip() == pk.Vertical)
			{
				transform.Z(new RenderOptions(1.0, 0.0, 0.0, -1.0, 0.0, size.Z()), false);
			}
		}
	}
}
