/*
 * Declares the delegate signatures that groups, collections and nodes use for their events.
 */
using System.Windows.Forms;

namespace DoubleTree
{
    public delegate void GroupAddedEvent(DoubleTreeGroup p_objNewGroup);
    public delegate void GroupRemovedEvent(DoubleTreeGroup p_objGroup);
    public delegate void ItemChosenEvent(DoubleTreeGroup p_objGroup,DoubleTreeNode p_objNode);
    public delegate void NodeAddedEvent(DoubleTreeNode p_objNewNode);
    public delegate void NodeAddedToGroupEvent(DoubleTreeNode p_objNewNode,DoubleTreeGroup p_objGroup);
    /// <summary>
    /// Takes no arguments, so a listener learns that something changed but not which node.
    /// </summary>
    public delegate void NodeChangedEvent();
    public delegate void NodeRemovedEvent(DoubleTreeNode p_objNode);
}
