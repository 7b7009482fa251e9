/*
 * Holds DoubleTreeGroup objects in a CollectionBase list and funnels the events of each group it
 * holds into collection-level events. Add and the indexer setter both store the group first, then
 * attach four forwarding handlers, then raise GroupAdded, so a GroupAdded listener finds the group
 * already in place. The node-added handlers set the node's group again before passing the event
 * on. Remove takes the group out of the list and then raises GroupRemoved.
 */
using System.Collections.Generic;

namespace DoubleTree
{
    public class DoubleTreeCroupCollection : System.Collections.CollectionBase
    {
        #region Events
        internal event GroupAddedEvent GroupAdded;
        internal event NodeAddedToGroupEvent RightNodeAddedToGroup;
        internal event NodeAddedToGroupEvent LeftNodeAddedToGroup;
        internal event NodeChangedEvent NodeChanged;
        internal event NodeRemovedEvent NodeRemoved;
        internal event GroupRemovedEvent GroupRemoved;
        #endregion

        public void Add(DoubleTreeGroup p_objNewGroup)
        {
            // CollectionBase validates the value here and throws ArgumentNullException for null,
            // so a null group is rejected before any handler is attached.
            List.Add(p_objNewGroup);
            // If the same group is added twice, these handlers are attached twice, and each of its
            // events is then forwarded twice.
            p_objNewGroup.NodeChanged += new NodeChangedEvent(p_objNewGroup_NodeChanged);
            p_objNewGroup.RightNodeAddedToGroup +=new NodeAddedToGroupEvent(p_objNewGroup_RightNodeAddedToGroup);
            p_objNewGroup.LeftNodeAddedToGroup +=new NodeAddedToGroupEvent(p_objNewGroup_LeftNodeAddedToGroup);
            p_objNewGroup.NodeRemoved +=new NodeRemovedEvent(p_objNewGroup_NodeRemoved);
            if(GroupAdded != null)
                GroupAdded(p_objNewGroup);
        }

        public DoubleTreeGroup this[int index]
        {
            get
            {
                return (DoubleTreeGroup)List[index];
            }
            set
            {
                // An index outside 0..Count-1 throws here, before the new group is wired or
                // announced.
                List[index] = value;
                value.NodeChanged += new NodeChangedEvent(p_objNewGroup_NodeChanged);
                value.RightNodeAddedToGroup += new NodeAddedToGroupEvent(p_objNewGroup_RightNodeAddedToGroup);
                value.LeftNodeAddedToGroup += new NodeAddedToGroupEvent(p_objNewGroup_LeftNodeAddedToGroup);
                value.NodeRemoved += new NodeRemovedEvent(p_objNewGroup_NodeRemoved);
                if (GroupAdded != null)
                    GroupAdded(value);
            }
        }

        private void p_objNewGroup_RightNodeAddedToGroup(DoubleTreeNode p_objNewNode, DoubleTreeGroup p_objGroup)
        {
            // The node is pointed at the group that raised the event, so each node's
            // back-reference stays correct when the collection holds several groups.
            p_objNewNode.m_objGroup = p_objGroup;
            if (RightNodeAddedToGroup != null)
                RightNodeAddedToGroup(p_objNewNode, p_objGroup);
        }

        private void p_objNewGroup_LeftNodeAddedToGroup(DoubleTreeNode p_objNewNode, DoubleTreeGroup p_objGroup)
        {
            p_objNewNode.m_objGroup = p_objGroup;
            if (LeftNodeAddedToGroup != null)
                LeftNodeAddedToGroup(p_objNewNode, p_objGroup);
        }

        private void p_objNewGroup_NodeChanged()
        {
            if (NodeChanged != null)
                NodeChanged();
        }

        private void p_objNewGroup_NodeRemoved(DoubleTreeNode p_objNode)
        {
            if (NodeRemoved != null)
                NodeRemoved(p_objNode);
        }


        public void Remove(DoubleTreeGroup p_objGroup)
        {
            List.Remove(p_objGroup);
            if (GroupRemoved != null)
                GroupRemoved(p_objGroup);
        }
    }
}
