/*
 * Pairs two node collections, a left side and a right side, into one group that also carries an
 * arbitrary Tag, and passes their events upward. Each collection is created with the group as its
 * owner. The constructor wires each collection's added, changed and removed events to private
 * handlers. Before raising the left- or right-specific event for an added node, the group sets
 * that node's back-reference to the group. Change and removal events from both sides merge into
 * one NodeChanged event and one NodeRemoved event, which a group collection can subscribe to.
 */
namespace DoubleTree
{
    public class DoubleTreeGroup
    {
        #region Properties
        private DoubleTreeNodeCollection m_objLeftTreeNodes;
        private DoubleTreeNodeCollection m_objRightTreeNodes;
        private object m_objTag = null;
        #endregion

        #region Events
        internal event NodeAddedToGroupEvent LeftNodeAddedToGroup;
        internal event NodeAddedToGroupEvent RightNodeAddedToGroup;
        internal event NodeChangedEvent NodeChanged;
        internal event NodeRemovedEvent NodeRemoved;
        #endregion

        public DoubleTreeGroup()
        {
            m_objLeftTreeNodes = new DoubleTreeNodeCollection(this);
            m_objRightTreeNodes = new DoubleTreeNodeCollection(this);
            // Separate added handlers let listeners tell which side a node joined, but changes and
            // removals from both sides go to shared handlers, which do not say the side.
            m_objLeftTreeNodes.NodeAdded +=new NodeAddedEvent(LeftNodeAdded);
            m_objRightTreeNodes.NodeAdded +=new NodeAddedEvent(RightNodeAdded);
            m_objLeftTreeNodes.NodeChanged +=new NodeChangedEvent(MyNodeChanged);
            m_objRightTreeNodes.NodeChanged +=new NodeChangedEvent(MyNodeChanged);
            m_objLeftTreeNodes.NodeRemoved +=new NodeRemovedEvent(MyNodeRemoved);
            m_objRightTreeNodes.NodeRemoved += new NodeRemovedEvent(MyNodeRemoved);
        }

        #region Properties

        public DoubleTreeNodeCollection LeftNodes
        {
            get
            {
                return m_objLeftTreeNodes;
            }
        }

        public DoubleTreeNodeCollection RightNodes
        {
            get
            {
                return m_objRightTreeNodes;
            }
        }
        #endregion

        #region Events

        public void RightNodeAdded(DoubleTreeNode p_objNewNode)
        {
            // The back-reference is set first, so a RightNodeAddedToGroup listener already finds
            // this group through the node's DoubleTreeGroup property.
            p_objNewNode.m_objGroup = this;
            if (RightNodeAddedToGroup != null)
                RightNodeAddedToGroup(p_objNewNode, this);
        }

        public void LeftNodeAdded(DoubleTreeNode p_objNewNode)
        {
            p_objNewNode.m_objGroup = this;
            if (LeftNodeAddedToGroup != null)
                LeftNodeAddedToGroup(p_objNewNode, this);
        }

        private void MyNodeChanged()
        {
            if (NodeChanged != null)
                NodeChanged();
        }

        private void MyNodeRemoved(DoubleTreeNode p_objNode)
        {
            if (NodeRemoved != null)
                NodeRemoved(p_objNode);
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
        #endregion
    }
}
