using System;
using System.Windows.Forms;

/// <summary>
/// A tree with check boxes: checking a node by hand checks or clears everything under it.
/// </summary>
internal class ObjectTreeView : TreeView
{
	public ObjectTreeView()
	{
		CheckBoxes = true;
		HideSelection = false;
	}

	/// <summary>
	/// Calls the action for the node and then for every node under it, depth first in tree order.
	/// </summary>
	public static void Traverse(TreeNode node, Action<TreeNode> action)
	{
		action(node);
		foreach (TreeNode child in node.Nodes)
		{
			Traverse(child, action);
		}
	}

	public void SetImages(ImageList images)
	{
		ImageList = images;
	}

	protected override void OnAfterCheck(TreeViewEventArgs e)
	{
		// Only a check made by the user spreads; the changes made here come back with
		// TreeViewAction.Unknown and stop.
		if (e.Action != TreeViewAction.Unknown)
		{
			bool isChecked = e.Node.Checked;
			foreach (TreeNode child in e.Node.Nodes)
			{
				Traverse(child, delegate(TreeNode n) { n.Checked = isChecked; });
			}
		}
		base.OnAfterCheck(e);
	}

	protected override void OnDrawNode(DrawTreeNodeEventArgs e)
	{
		// Mono draws a selected node's default text in the highlight colour without its
		// background, so the selected node is drawn here.
		if ((e.State & TreeNodeStates.Selected) != 0 && !e.Bounds.IsEmpty)
		{
			e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, e.Bounds);
			TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont ?? Font, e.Bounds, System.Drawing.SystemColors.HighlightText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			return;
		}
		e.DrawDefault = true;
		base.OnDrawNode(e);
	}
}
