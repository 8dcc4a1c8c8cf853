/*
 * When the node's U passes StringHelper.Z, collects its chain of xt parents, with the farthest
 * ancestor ending on top.
 */
using System.Collections.Generic;

internal static class StackExtensions
{
	public static Stack<xt> GetParentStack(this BU node)
	{
		IElement cl = ((ContentNode)node).U;
		Stack<xt> oi = new Stack<xt>();
		if (cl != null && StringHelper.Z(cl.u, DefaultArgs.hh))
		{
			xt pn;
			for (pn = ((IElementTarget)node).u as xt; pn != null; pn = ((IElementTarget)pn).u as xt)
			{
				oi.Push(pn);
			}
		}
		return oi;
	}
}
