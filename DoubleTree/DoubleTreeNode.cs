/*
 * Represents one tree node with display text, a Tag, layout bounds and a child collection owned by
 * the node. Internal fields such as the parent, the containing collection and the group
 * back-reference that groups assign let the node find its siblings and its group. The node
 * re-raises events from its child collection as its own NodeChanged, NodeAdded and NodeRemoved
 * events, so a change deep in the tree moves up one level per node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DoubleTree
{
    public class DoubleTreeNode : MarshalByRefObject
    {
        #region properties
        internal DoubleTreeNode m_objParent = null;
        internal int m_intIndexOnCollection = -1;
        internal bool m_blnIsSelected = false;
        internal DoubleTreeNodeCollection m_objCollectionImIn = null;
        internal DoubleTreeGroup m_objGroup = null;
        private object m_objTag = null;
        private string m_strText = "";
        private RectangleF m_rectBounds;
        private DoubleTreeNodeCollection m_objChildNodes;
        #endregion

        #region Events
        internal event NodeChangedEvent NodeChanged;
        internal event NodeAddedEvent NodeAdded;
        internal event NodeRemovedEvent NodeRemoved;
        #endregion
        public DoubleTreeNode(string p_strText)
        {
            m_strText = p_strText;
            m_objChildNodes = new DoubleTreeNodeCollection(this);
            m_objChildNodes.NodeChanged += new NodeChangedEvent(m_objChildNodes_NodeChanged);
            m_objChildNodes.NodeAdded += new NodeAddedEvent(m_objChildNodes_NodeAdded);
            m_objChildNodes.NodeRemoved += new NodeRemovedEvent(m_objChildNodes_NodeRemoved);

        }
        #region properties
        public DoubleTreeNode Parent
        {
            get
            {
                return m_objParent;
            }
        }

        public DoubleTreeGroup DoubleTreeGroup
        {
            get
            {
                // Only group-level nodes have m_objGroup set, so deeper nodes walk up the parent
                // chain. Example: for a grandchild of a root node in group G, its own field and
                // its parent's field are null, and the root returns G. A chain with no group gives
                // null.
                if (m_objGroup != null)
                    return m_objGroup;
                else if (m_objParent != null)
                    return m_objParent.DoubleTreeGroup;
                else
                    return null;
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_blnIsSelected;
            }
        }

        public DoubleTreeNodeCollection Nodes
        {
            get
            {
                return m_objChildNodes;
            }
        }

        public RectangleF Bounds
        {
            get
            {
                return m_rectBounds;
            }
            set
            {
                m_rectBounds = value;
            }
        }

        public DoubleTreeNode PrevNode
        {
            get
            {
                DoubleTreeNode objTreeNode = null;
                // m_objCollectionImIn must be set. The loop remembers the previously visited node,
                // so the first node returns null because objTreeNode is still null, and a node
                // that is not found also gives null.
                foreach (DoubleTreeNode objNode in m_objCollectionImIn)
                {
                    // Equals is not overridden, so this compares references.
                    if (objNode.Equals(this))
                    {
                        return objTreeNode;
                    }
                    objTreeNode = objNode;
                }
                return null;
            }

        }

        public DoubleTreeNode NextNode
        {
            get
            {
                System.Collections.IEnumerator objNodes = m_objCollectionImIn.GetEnumerator();
                while (objNodes.MoveNext())
                {
                    if (this.Equals(objNodes.Current))
                    {
                        // Advancing once past this node gives the next node; if the enumerator is
                        // exhausted, this is the last node and null is returned.
                        if (objNodes.MoveNext())
                        {
                            return (DoubleTreeNode)objNodes.Current;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                return null;
            }
        }
        #endregion

        #region methods
        public void Remove()
        {
            // The node removes itself through the collection that holds it, so it must already be
            // in one.
            m_objCollectionImIn.Remove(this);
        }
        #endregion

        #region properties
        public object Tag
        {
            get
            {
                return m_objTag;
            }
            set
            {
                m_objTag = value;
            }
        }

        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                m_strText = value;
                // Only Text raises NodeChanged; setting Tag or Bounds notifies no one.
                if (NodeChanged != null)
                    NodeChanged();
            }
        }
        #endregion

        private void m_objChildNodes_NodeChanged()
        {
            if (NodeChanged != null)
                NodeChanged();
        }

        /// <summary>
        /// Re-raising here lets an addition anywhere below this node reach this node's listeners,
        /// one level at a time.
        /// </summary>
        private void m_objChildNodes_NodeAdded(DoubleTreeNode p_objNewNode)
        {
            if (NodeAdded != null)
                NodeAdded(p_objNewNode);
        }

        private void m_objChildNodes_NodeRemoved(DoubleTreeNode p_objNode)
        {
            if (NodeRemoved != null)
                NodeRemoved(p_objNode);
        }
    }
}
