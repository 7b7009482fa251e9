/*
 * These xUnit tests drive the DoubleTree WinForms control on a real shown form, either inside
 * Form1 with its buttons and text boxes or alone on an empty form. Each test first calls ShowForm1
 * or ShowTree, which set the shared form and tree fields. It then acts through button clicks, text
 * box edits, mouse clicks at painted node bounds or the control's API, and asserts on groups,
 * selections, texts and layout. The assembly attribute runs the tests one at a time, so no two of
 * them show forms or move the system cursor at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DoubleTreeTestApp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoubleTree.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so the two fields
    /// never carry over between tests.
    /// </summary>
    public class DoubleTreeTests : IDisposable
    {
        private Form m_objForm;
        private DoubleTree m_objTree;

        // Form1 as the program starts it, shown on the display
        private void ShowForm1()
        {
            m_objForm = new Form1();
            m_objForm.Show();
            // The tree is looked up by name among the form's top-level controls, so it must be a
            // direct child of Form1.
            m_objTree = (DoubleTree)m_objForm.Controls["doubleTree1"];
            // Pumping pending messages lets the shown form finish creating and laying out its
            // controls before any assertion runs.
            Application.DoEvents();
        }

        // a bare control on a form, for the library's own API
        private void ShowTree()
        {
            m_objForm = new Form();
            m_objTree = new DoubleTree();
            m_objForm.Controls.Add(m_objTree);
            m_objForm.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // This needs m_objForm to be set, so every test must first call ShowForm1 or ShowTree.
            m_objForm.Dispose();
        }

        /// <summary>
        /// The button is also looked up among the form's direct children, and PerformClick raises
        /// its Click. The following DoEvents lets any repaints queued by the handler run.
        /// </summary>
        private void Press(string p_strButton)
        {
            ((Button)m_objForm.Controls[p_strButton]).PerformClick();
            Application.DoEvents();
        }

        private TextBox Box(string p_strName)
        {
            return (TextBox)m_objForm.Controls[p_strName];
        }

        private void Paint()
        {
            // Refresh repaints at once. ClickNode and the layout test call this before reading
            // Bounds, so the bounds match the current texts and layout.
            m_objTree.Refresh();
            Application.DoEvents();
        }

        // moves the mouse to a point of the control's client area and clicks
        private void ClickAt(PointF p_ptClient)
        {
            // EventArgs carries no position, so the control has to find the clicked node from the
            // cursor. This line therefore puts the real cursor over the target point first.
            Cursor.Position = m_objTree.PointToScreen(Point.Round(p_ptClient));
            // OnClick is protected, so it is invoked through reflection to raise Click without a
            // real mouse press.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_objTree, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        private void ClickNode(DoubleTreeNode p_objNode)
        {
            Paint();
            RectangleF rectBounds = p_objNode.Bounds;
            Point ptScroll = m_objTree.AutoScrollPosition;
            // Bounds are in unscrolled content coordinates, and AutoScrollPosition is zero or
            // negative. Adding it gives client coordinates. For example, a node with top 250 and
            // height 22 scrolled to -200 is clicked at y = 250 + 11 - 200 = 61.
            ClickAt(new PointF(rectBounds.X + rectBounds.Width / 2 + ptScroll.X, rectBounds.Y + rectBounds.Height / 2 + ptScroll.Y));
        }

        /// <summary>
        /// The walk is depth-first with each parent before its children, so Father comes first,
        /// then his two mail nodes, then Mother.
        /// </summary>
        private static IEnumerable<DoubleTreeNode> All(DoubleTreeNodeCollection p_objNodes)
        {
            foreach (DoubleTreeNode objNode in p_objNodes)
            {
                yield return objNode;
                foreach (DoubleTreeNode objChild in All(objNode.Nodes))
                    yield return objChild;
            }
        }

        private IEnumerable<DoubleTreeNode> Side(bool p_blnLeft)
        {
            // Groups are taken in collection order, so the first group's nodes come before the
            // second group's.
            return m_objTree.Groups.Cast<DoubleTreeGroup>().SelectMany(g => All(p_blnLeft ? g.LeftNodes : g.RightNodes));
        }

        private DoubleTreeNode[] Selected(bool p_blnLeft)
        {
            return Side(p_blnLeft).Where(n => n.IsSelected).ToArray();
        }

        private static string Dump(DoubleTreeNodeCollection p_objNodes)
        {
            // Texts are joined by commas, and each node with children is followed by its
            // children's dump in parentheses. Texts are not escaped, which is enough for the fixed
            // texts compared here.
            return string.Join(",", p_objNodes.Cast<DoubleTreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Dump(n.Nodes) + ")" : "")));
        }

        [Fact]
        public void AddFamilyAddsAGroupAndSelectsItsFirstNodes()
        {
            ShowForm1();
            Press("cmdAddFamily");

            DoubleTreeGroup objGroup = m_objTree.Groups[0];
            Assert.Equal("Father(father@home.example,father@work.example),Mother(mother@home.example),Daughter(daughter@home.example),Son(son@home.example)", Dump(objGroup.LeftNodes));
            Assert.Equal("Home: 120 Elm Street, Smalltown, USA(Parent Line: (212) 555-1212,Kids Line: (212) 555-1213(Ext 1234)),Vacation: 2001 Lake Shore Ave, Beachtown, USA((719) 555-1212)", Dump(objGroup.RightNodes));
            // A newly added group gets its first node selected on each side.
            Assert.Same(objGroup.LeftNodes[0], m_objTree.SelectedLeftNode);
            Assert.Same(objGroup.RightNodes[0], m_objTree.SelectedRightNode);
            Assert.Equal("Father", Box("txtLeftText").Text);
            Assert.Equal("Home: 120 Elm Street, Smalltown, USA", Box("txtRightText").Text);
            // nested nodes built before the family was added belong to it too
            Assert.Same(objGroup, objGroup.RightNodes[0].Nodes[1].Nodes[0].DoubleTreeGroup);

            Press("cmdAddFamily");
            Assert.Equal(2, m_objTree.Groups.Count);
            // Searching every group for selected nodes shows that only the newer group's first
            // nodes are selected, so the first group lost its selection.
            Assert.Equal(new[] { m_objTree.Groups[1].LeftNodes[0] }, Selected(true));
            Assert.Equal(new[] { m_objTree.Groups[1].RightNodes[0] }, Selected(false));
        }

        [Fact]
        public void ClickingANodeChoosesItAndMovesTheOtherSideToItsFamily()
        {
            ShowForm1();
            Press("cmdAddFamily");
            Press("cmdAddFamily");
            DoubleTreeGroup objFirst = m_objTree.Groups[0];
            DoubleTreeGroup objSecond = m_objTree.Groups[1];

            DoubleTreeNode objMother = objFirst.LeftNodes[1];
            ClickNode(objMother);
            Assert.Equal(new[] { objMother }, Selected(true));
            // Choosing Mother leaves the right side on her own family's first right node.
            Assert.Equal(new[] { objFirst.RightNodes[0] }, Selected(false));
            Assert.Equal("Mother", Box("txtLeftText").Text);
            Assert.Equal("Home: 120 Elm Street, Smalltown, USA", Box("txtRightText").Text);

            // a nested right node of the other family
            DoubleTreeNode objExt = objSecond.RightNodes[0].Nodes[1].Nodes[0];
            // The path is the second family's Home node, then its Kids Line child, then that
            // child's extension.
            ClickNode(objExt);
            Assert.Equal(new[] { objExt }, Selected(false));
            // Choosing a node in the other family moves the left side to that family's first left
            // node.
            Assert.Equal(new[] { objSecond.LeftNodes[0] }, Selected(true));
            Assert.Equal("Ext 1234", Box("txtRightText").Text);
            Assert.Equal("Father", Box("txtLeftText").Text);

            // empty space changes nothing
            ClickAt(new PointF(1, 1));
            // Neither side changes after the empty click.
            Assert.Equal(new[] { objExt }, Selected(false));
            Assert.Equal(new[] { objSecond.LeftNodes[0] }, Selected(true));
        }

        [Fact]
        public void AllowSelectionFromDifferentGroupsKeepsTheOtherSide()
        {
            ShowForm1();
            Press("cmdAddFamily");
            Press("cmdAddFamily");
            m_objTree.AllowSelectionFromDifferentGroups = true;
            List<DoubleTreeNode> objChosen = new List<DoubleTreeNode>();
            // Only the left event should fire: the list ends up holding just the mail node.
            m_objTree.RightItemChosen += (g, n) => objChosen.Add(n);
            m_objTree.LeftItemChosen += (g, n) => objChosen.Add(n);

            DoubleTreeNode objFatherMail = m_objTree.Groups[0].LeftNodes[0].Nodes[0];
            ClickNode(objFatherMail);
            Assert.Equal(new[] { objFatherMail }, objChosen);
            Assert.Equal(new[] { objFatherMail }, Selected(true));
            // The right side stays on the second family, which was selected when that family was
            // added last.
            Assert.Equal(new[] { m_objTree.Groups[1].RightNodes[0] }, Selected(false));
        }

        [Fact]
        public void TypingRenamesTheSelectedNodesAndRepaints()
        {
            ShowForm1();
            Press("cmdAddFamily");
            DoubleTreeGroup objGroup = m_objTree.Groups[0];
            Paint();
            // The width is measured after a paint and compared once the text gets longer.
            float fltWidth = objGroup.LeftNodes[0].Bounds.Width;
            int intPaints = 0;
            // Only paints raised after the text changes are counted.
            m_objTree.Paint += (s, e) => intPaints++;

            // Form1 writes each text box's text into the selected node of its side.
            Box("txtLeftText").Text = "Father of the family";
            Box("txtRightText").Text = "";
            Application.DoEvents();

            Assert.True(intPaints > 0);
            Assert.Equal("Father of the family", objGroup.LeftNodes[0].Text);
            Assert.True(objGroup.LeftNodes[0].Bounds.Width > fltWidth);
            Assert.Equal("", objGroup.RightNodes[0].Text);
            // An empty text still gives the node a line of positive height.
            Assert.True(objGroup.RightNodes[0].Bounds.Height > 0);
        }

        [Fact]
        public void DeleteFamilyRemovesTheSelectedLeftNodesFamily()
        {
            ShowForm1();
            Press("cmdAddFamily");
            Press("cmdAddFamily");
            DoubleTreeGroup objFirst = m_objTree.Groups[0];

            // Right after the second add, the second family's first left node is selected, so that
            // family is the one removed.
            Press("cmdDeleteFamily");
            Assert.Equal(new[] { objFirst }, m_objTree.Groups.Cast<DoubleTreeGroup>());

            // nothing is selected any more: Delete Family does nothing
            Assert.Null(m_objTree.SelectedLeftNode);
            // With no left node selected, the second press finds no family and leaves the groups
            // unchanged.
            Press("cmdDeleteFamily");
            Assert.Equal(new[] { objFirst }, m_objTree.Groups.Cast<DoubleTreeGroup>());
        }

        [Fact]
        public void NodesAddedThroughTheApiKeepTheSelectionRight()
        {
            ShowTree();
            DoubleTreeGroup objGroup = new DoubleTreeGroup();
            m_objTree.Groups.Add(objGroup);
            DoubleTreeNode objParent = new DoubleTreeNode("parent");
            DoubleTreeNode objFirst = new DoubleTreeNode("first");
            DoubleTreeNode objSecond = new DoubleTreeNode("second");
            DoubleTreeNode objRight = new DoubleTreeNode("right");

            objGroup.LeftNodes.Add(objParent);
            // The first node added to a group that is already in the tree gets selected.
            Assert.Same(objParent, m_objTree.SelectedLeftNode);
            objParent.Nodes.Add(objFirst);
            objParent.Nodes.Add(objSecond);
            // Each child added under the selected node takes the selection, so only the last added
            // child stays selected.
            Assert.Equal(new[] { objSecond }, Selected(true));
            objGroup.RightNodes.Add(objRight);
            Assert.Same(objRight, m_objTree.SelectedRightNode);

            Assert.Same(objParent, objSecond.Parent);
            Assert.Same(objGroup, objSecond.DoubleTreeGroup);
            Assert.Same(objFirst, objSecond.PrevNode);
            Assert.Same(objSecond, objFirst.NextNode);
            Assert.Null(objFirst.PrevNode);
            Assert.Null(objSecond.NextNode);

            objSecond.Remove();
            Assert.Equal(new[] { objFirst }, objParent.Nodes.Cast<DoubleTreeNode>());
            // Removing the selected node clears the selection instead of passing it to a sibling
            // or the parent.
            Assert.Null(m_objTree.SelectedLeftNode);
            DoubleTreeNode objThird = new DoubleTreeNode("third");
            // Setting through the indexer replaces the child and selects the new node. That node
            // has no next sibling because it is the only child.
            objParent.Nodes[0] = objThird;
            Assert.Same(objThird, m_objTree.SelectedLeftNode);
            Assert.Same(objParent, objThird.Parent);
            Assert.Null(objThird.NextNode);
            objThird.Remove();
            Assert.Empty(objParent.Nodes);
            m_objTree.Groups.Remove(objGroup);
            // Removing the group that holds the selected right node clears the right selection.
            Assert.Null(m_objTree.SelectedRightNode);
            DoubleTreeGroup objOther = new DoubleTreeGroup();
            DoubleTreeNode objOtherRight = new DoubleTreeNode("other");
            m_objTree.Groups.Add(new DoubleTreeGroup());
            // A group placed through the indexer is wired into the tree like an added one, so a
            // node added to it later is selected.
            m_objTree.Groups[0] = objOther;
            objOther.RightNodes.Add(objOtherRight);
            Assert.Same(objOtherRight, m_objTree.SelectedRightNode);
        }

        [Fact]
        public void PaintingLaysTheGroupsOutLineByLine()
        {
            ShowForm1();
            m_objTree.ItemHeight = 21;
            m_objTree.RootLineSize = 13;
            // Odd values are read back one larger: 21 gives 22 and 13 gives 14.
            Assert.Equal(22, m_objTree.ItemHeight);
            Assert.Equal(14, m_objTree.RootLineSize);
            Press("cmdAddFamily");
            Press("cmdAddFamily");
            Paint();

            Assert.True(Side(true).Max(n => n.Bounds.Right) < Side(false).Min(n => n.Bounds.Left));
            foreach (bool blnLeft in new[] { true, false })
            {
                // each family starts on the line after the longest side of the one above it
                float[] fltTops = Side(blnLeft).Select(n => n.Bounds.Top).ToArray();
                // Both families have the same shape, so half the tops belong to each, and index
                // intLines is the second family's first node.
                int intLines = fltTops.Length / 2;
                for (int i = 1; i < fltTops.Length; i++)
                    Assert.Equal(i == intLines ? 22 * (9 - intLines + 1) + m_objTree.GroupMargin : 22, fltTops[i] - fltTops[i - 1]);
            }
            // The scroll size must reach past the lowest node and span from the leftmost left node
            // to the rightmost right node.
            Assert.True(m_objTree.AutoScrollMinSize.Height >= Side(true).Max(n => n.Bounds.Bottom));
            Assert.True(m_objTree.AutoScrollMinSize.Width >= Side(false).Max(n => n.Bounds.Right) - Side(true).Min(n => n.Bounds.Left));

            // scrolled down, a click still chooses the node under the mouse
            m_objTree.AutoScrollPosition = new Point(0, 200);
            // A positive scroll position is set, but the position is read back negated.
            Assert.Equal(-200, m_objTree.AutoScrollPosition.Y);
            DoubleTreeNode objSon = m_objTree.Groups[1].LeftNodes[3];
            // ClickNode adds the -200 offset, so the click lands on the node as drawn.
            ClickNode(objSon);
            Assert.Equal(new[] { objSon }, Selected(true));
        }
    }
}
