/*
 * Forms the tree of schema components that is sorted and written: each node holds one component, a
 * parent link and an ordered child list. ApplyVisitor starts writing by handing the node to a
 * WriteContext. CreateCopy clones the component but reuses the original's child list object, so
 * adding or removing a child on the copy also changes the original; the parent link is copied as
 * is.
 */
using System;
using System.Collections.Generic;
using System.Data;

internal sealed class SchemaNode
{
    #region Internal Fields

    internal SchemaComponent ComponentRef;
    internal List<SchemaNode> ChildNodes;
    internal SchemaNode ParentNode;

    #endregion //Internal Fields

    #region Internal Constructors & Destructors

    internal SchemaNode(SchemaNode parent, SchemaComponent component)
    {
        ParentNode = parent;
        ComponentRef = component;
        ChildNodes = new List<SchemaNode>();
    }

    private SchemaNode(SchemaNode n)
    {
        ParentNode = n.ParentNode;
        ComponentRef = n.ComponentRef == null ? null : n.ComponentRef.Clone();
        ChildNodes = n.ChildNodes;
    }

    #endregion //Internal Constructors & Destructors

    #region Internal Properties

    /// <summary>
    /// Counts children that have a user id (above 65535) or that are references other than types.
    /// </summary>
    internal int SecondPartitionCount
    {
        get
        {
            int total = 0;
            foreach (SchemaNode scct in ChildNodes)
                if ((scct.Component.ComponentId > 65535 || (scct.Component.IsReferenced && scct.Component.GetType() != typeof(SchemaType))))
                    total++;
            return (total);
        }
    }

    internal int FirstPartitionCount
    {
        get
        {
            int total = 0;
            // Looks only at indices below SecondPartitionCount, so it counts the right children
            // only when the ones SecondPartitionCount counts sit at the front of the list.
            for (int i = 0; i < this.SecondPartitionCount; i++)
            {
                if (!this[i].Component.IsReferenced)
                    total++;
            }
            return (total);
        }
    }

    /// <summary>
    /// Depth below the schema root: the root is -1 and its children, the top-level components, are 0.
    /// </summary>
    internal int Level
    {
        get
        {
            // Walks parent links up to the root, one step per level.
            return ParentNode == null ? -1 : ParentNode.Level + 1;
        }
    }

    internal SchemaNode Parent
    {
        get
        {
            return ParentNode;
        }
        set
        {
            ParentNode = value;
        }
    }

    internal SchemaComponent Component
    {
        get
        {
            return ComponentRef;
        }
    }

    internal SchemaNode this[int index]
    {
        get
        {
            return (ChildNodes[index]);
        }
        set
        {
            ChildNodes[index] = value;
        }
    }

    #endregion //Internal Properties

    #region Internal Methods

    /// <summary>
    /// Adds an element to the front of this component's children collection
    /// </summary>
    /// <param name="node">The element to insert</param>
    internal void AddChildFirst(SchemaNode node)
    {
        ChildNodes.Insert(0, node);
    }

    internal void AddChild(SchemaNode node)
    {
        ChildNodes.Add(node);
    }

    internal void RemoveChild(SchemaNode node)
    {
        ChildNodes.Remove(node);
    }

    internal static SchemaNode CreateCopy(SchemaNode n)
    {
        SchemaNode newNode = new SchemaNode(n);
        return (newNode);
    }

    internal void ApplyVisitor(SchemaTextWriter writer)
    {
        WriteContext context = new WriteContext(writer, this);
        context.WriteNode();
    }

    /// <param name="c">The comparer to use when sorting</param>
    /// <param name="recurse">Indicates whether the child nodes of this node should also be sorted using the comparer</param>
    internal void SortChildren(IComparer<SchemaNode> c, bool recurse)
    {
        // List.Sort is not stable, so children the comparer ranks equal may change order; with
        // recurse, each subtree is sorted depth first with the same comparer.
        ChildNodes.Sort(c);
        if (recurse)
        {
            foreach (SchemaNode n in ChildNodes)
                n.SortChildren(c, recurse);
        }
    }

    #endregion //Internal Methods
}
