/*
 * Holds the nodes at one level of a tree, either a group's top-level nodes or one node's children,
 * and ties each added node to its parent, its group and this collection. Each node's change, add
 * and remove events are re-raised through this collection's own internal events, so activity deep
 * in a tree reaches whoever listens at the top.
 */
namespace DoubleTree {
    using System.Collections;

    public class DoubleTreeNodeCollection : CollectionBase {
        /// <summary>
        /// Null for a group's top-level collection, so nodes added there get a null parent.
        /// </summary>
        private DoubleTreeNode m_objParentNode = null;

        internal DoubleTreeGroup m_objGroup = null;

        internal event NodeAddedEvent NodeAdded;
        internal event NodeRemovedEvent NodeRemoved;
        internal event NodeChangedEvent NodeChanged;

        /// <summary>
        /// Used for a group's top-level nodes.
        /// </summary>
        internal DoubleTreeNodeCollection(DoubleTreeGroup p_objGroup) {
            m_objGroup = p_objGroup;
        }
        /// <summary>
        /// Used for a node's children; the group is read from the parent when the collection is
        /// created.
        /// </summary>
        internal DoubleTreeNodeCollection(DoubleTreeNode p_objParentNode) {
            m_objParentNode = p_objParentNode;
            m_objGroup = m_objParentNode.DoubleTreeGroup;
        }

        public void Add(DoubleTreeNode p_objNewNode) {
            // Stores the list position where the node was placed.
            p_objNewNode.m_intIndexOnCollection = List.Add(p_objNewNode);
            p_objNewNode.m_objParent = m_objParentNode;
            p_objNewNode.m_objCollectionImIn = this;
            p_objNewNode.NodeChanged += new NodeChangedEvent(p_objNewNode_NodeChanged);
            p_objNewNode.NodeAdded += new NodeAddedEvent(p_objNewNode_NodeAdded);
            p_objNewNode.NodeRemoved += new NodeRemovedEvent(p_objNewNode_NodeRemoved);
            p_objNewNode.m_objGroup = m_objGroup;
            // Raised after the node is fully linked, so listeners see its parent and group.
            if (NodeAdded != null) {
                NodeAdded(p_objNewNode);
            }
        }
        public void Remove(DoubleTreeNode p_objNode) {
            List.Remove(p_objNode);
            if (NodeRemoved != null) {
                NodeRemoved(p_objNode);
            }
        }

        public DoubleTreeNode this[int index]  {
            get  {
                return (DoubleTreeNode)List[index];
            }
            // Setting an entry links the new node the same way Add does and raises NodeAdded.
            set  {
                List[index] = value;
                value.m_intIndexOnCollection = index;
                value.m_objParent = m_objParentNode;
                value.m_objCollectionImIn = this;
                value.NodeChanged += new NodeChangedEvent(p_objNewNode_NodeChanged);
                value.NodeAdded += new NodeAddedEvent(p_objNewNode_NodeAdded);
                value.NodeRemoved += new NodeRemovedEvent(p_objNewNode_NodeRemoved);
                value.m_objGroup = m_objGroup;
                if (NodeAdded != null) {
                    NodeAdded(value);
                }
            }
        }


        /// <summary>
        /// These forwarders re-raise a node's events unchanged, letting nested additions and
        /// removals bubble up level by level.
        /// </summary>
        private void p_objNewNode_NodeChanged() {
            if (NodeChanged != null) {
                NodeChanged();
            }
        }
        private void p_objNewNode_NodeAdded(DoubleTreeNode p_objNewNode) {
            if (NodeAdded != null) {
                NodeAdded(p_objNewNode);
            }
        }
        private void p_objNewNode_NodeRemoved(DoubleTreeNode p_objNode) {
            if (NodeRemoved != null) {
                NodeRemoved(p_objNode);
            }
        }
    }
}
