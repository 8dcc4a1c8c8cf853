using System;
using SautinSoft.Pdf.Objects;

/// <summary>
/// Base node of a spatial tree that splits its area into four children.
/// </summary>
abstract class QuadTreeNode {
    /// <summary>
    /// Top-left child.
    /// </summary>
    protected internal QuadTreeNode TopLeftChild;
    /// <summary>
    /// Top-right child.
    /// </summary>
    protected internal QuadTreeNode TopRightChild;
    /// <summary>
    /// Bottom-left child.
    /// </summary>
    protected internal QuadTreeNode BottomLeftChild;
    /// <summary>
    /// Bottom-right child.
    /// </summary>
    protected internal QuadTreeNode BottomRightChild;
    /// <summary>
    /// Whether this node is subdivided into children.
    /// </summary>
    protected internal bool IsSubdivided;
    /// <summary>
    /// X coordinate of the node.
    /// </summary>
    public int X;
    /// <summary>
    /// Y coordinate of the node.
    /// </summary>
    public int Y;
    /// <summary>
    /// Width of the node.
    /// </summary>
    public int Width;
    /// <summary>
    /// Height of the node.
    /// </summary>
    public int Height;

    public QuadTreeNode(int x, int y, int width, int height) {
        this.X = x;
        this.Y = y;
        this.Width = width;
        this.Height = height;
    }

    /// <summary>
    /// The point must lie in this node's half-open area, X &lt;= x &lt; X + Width and Y &lt;= y
    /// &lt; Y + Height, or ArgumentException is thrown. Only the starting node is checked; descent
    /// relies on the children tiling it.
    /// </summary>
    public virtual QuadTreeNode FindLeafAt(int x, int y) {
        if (x < this.X || y < this.Y || x >= this.X + this.Width || y >= this.Y + this.Height) {
            throw new System.ArgumentException();
        }
        QuadTreeNode node = this;
        while (node.IsSubdivided) {
            // The bottom-right child's origin serves as the split point, so a subdivided node must
            // have all four children set.
            QuadTreeNode split = node.BottomRightChild;
            if (x < split.X) {
                if (y < split.Y) {
                    node = node.TopLeftChild;
                }
                else {
                    node = node.TopRightChild;
                }
            }
            else if (y < split.Y) {
                node = node.BottomLeftChild;
            }
            else {
                node = node.BottomRightChild;
            }
        }
        return node;
    }
}
