/*
 * Draws groups of paired trees on a scrollable panel: each group's left nodes branch leftward and
 * its right nodes branch rightward from a shared middle column, and groups are stacked top to
 * bottom. OnPaint first runs the Measure methods to find the horizontal extent and the row counts,
 * sizes the scroll area, then runs the Draw methods, which also store each node's text rectangle
 * in Bounds. A click hit-tests those stored Bounds, so hit testing reflects the last paint.
 * Selection lives in each node's m_blnIsSelected flag: click and add handlers leave one node
 * selected per side and clear the rest, and the group collection's events trigger repaints.
 */
namespace DoubleTree {
	using System;
	using System.ComponentModel;
    using System.Drawing;
	using System.Windows.Forms;

    [DefaultEvent("LeftItemChosen")]
	public class DoubleTree : System.Windows.Forms.Panel {
        #region Class level declarations
        private Container components = null;
        /// <summary>
        /// Set by CheckLeftNode when a click hits a left node; it stops the recursive search and
        /// the group loops, and DoubleTree_Click resets it before each search.
        /// </summary>
        private bool m_blnLeftNodeFound = false;
        /// <summary>
        /// Same role as m_blnLeftNodeFound, for right nodes and CheckRightNode.
        /// </summary>
        private bool m_blnRightNodeFound = false;
        private DoubleTreeCroupCollection m_objGroups = null;
        /// <summary>
        /// Width of the horizontal stretch at each group's root between the left and right trees;
        /// the middle column sits in its center, so half of it (11 by default) is added on each
        /// side.
        /// </summary>
        private int m_intRootLineSize = 22;
        /// <summary>
        /// Horizontal step per tree depth; half of it is the length of each node's own horizontal
        /// stub.
        /// </summary>
        private int m_intLineSize = 24;
        /// <summary>
        /// Height of one row; every node takes exactly one row, whatever its depth.
        /// </summary>
        private int m_intItemHeight = 20;
        /// <summary>
        /// Gap in pixels between the end of a node's stub and its text.
        /// </summary>
        private int m_intExtraStringSpace = 2;
        /// <summary>
        /// Vertical gap added once for each preceding group.
        /// </summary>
        private int m_intGroupMargin = 16;
        /// <summary>
        /// Vertical offset of the first row from the top of the scrolled content.
        /// </summary>
        private int m_intSomeRoomAtTop = 8;
        private bool m_blnAllowSelectionFromDifferentGroups = false;
        #endregion

        /// <summary>
        /// Raised with the group and the node when a left node becomes selected by a click, by the
        /// automatic pick after a right node is clicked, or when a group with left nodes is added.
        /// </summary>
        public event ItemChosenEvent LeftItemChosen;
        public event ItemChosenEvent RightItemChosen;

        #region Constructor and Dispose
        /// <summary>
        /// Subscribes to every collection event so that added, changed and removed nodes or groups
        /// trigger a repaint, and added nodes or groups also update the selection.
        /// </summary>
        public DoubleTree() {
            // This call is required by the Windows.Forms Designer.
			InitializeComponent();

            m_objGroups = new DoubleTreeCroupCollection();
            m_objGroups.GroupAdded += new GroupAddedEvent(m_objGroups_GroupAdded);
            m_objGroups.LeftNodeAddedToGroup += new NodeAddedToGroupEvent(m_objGroups_LeftNodeAddedToGroup);
            m_objGroups.RightNodeAddedToGroup += new NodeAddedToGroupEvent(m_objGroups_RightNodeAddedToGroup);
            m_objGroups.NodeChanged += new NodeChangedEvent(m_objGroups_NodeChanged);
            m_objGroups.NodeRemoved += new NodeRemovedEvent(m_objGroups_NodeRemoved);
            m_objGroups.GroupRemoved += new GroupRemovedEvent(m_objGroups_GroupRemoved);
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.BackColor = SystemColors.Window;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;

            this.Click += new System.EventHandler(this.DoubleTree_Click);
			this.Resize += new System.EventHandler(this.DoubleTree_Resize);
        }
		#endregion
        #region Properties

        public DoubleTreeCroupCollection Groups {
            get { return m_objGroups; }
        }

        [DefaultValue(false)]
        [Description("If true, control will allow selecting left and right nodes from different groups.  If false, the control will automatically select the corresponding first node on the opposite side of the selected group")]
        public bool AllowSelectionFromDifferentGroups {
            get { return m_blnAllowSelectionFromDifferentGroups; }
            set { m_blnAllowSelectionFromDifferentGroups = value; }
        }

        [DefaultValue(20)]
        [Description("If true, control will allow selecting left and right nodes from different groups.  If false, the control will automatically select the corresponding first node on the opposite side of the selected group")]
        public int ItemHeight {
            get { return m_intItemHeight; }
            // Rounds up to an even number with integer division, e.g. 21 gives (22/2)*2 = 22 and
            // 20 stays 20, so halving the height in DrawLeftNode and DrawRightNode stays exact.
            set { m_intItemHeight = ((value + 1) / 2) * 2; }
        }

        [DefaultValue(16)]
        public int GroupMargin {
            get { return m_intGroupMargin; }
            set { m_intGroupMargin = value; }
        }

        [DefaultValue(0)]
        [Description("The additional width of the horizontal line between the node text and the root")]
        public int RootLineSize {
            get { return m_intRootLineSize; }
            // Same even rounding as ItemHeight; the root size is halved on each side of the middle
            // column, so an odd value would lose a pixel.
            set { m_intRootLineSize = ((value + 1) / 2) * 2; }
        }

        [DefaultValue(8)]
        public int SomeRoomAtTop {
            get { return m_intSomeRoomAtTop; }
            set { m_intSomeRoomAtTop = value; }
        }


        /// <summary>
        /// Walks the groups in order and each right tree depth-first, returning the first node
        /// whose IsSelected is true, or null when none is; only the first match is returned even if
        /// several are flagged.
        /// </summary>
        public DoubleTreeNode SelectedRightNode {
            get {
                DoubleTreeNode objSelectedNode = null;
                foreach (DoubleTreeGroup g in m_objGroups) {
                    foreach (DoubleTreeNode n in g.RightNodes) {
                        if (n.IsSelected) {
                            objSelectedNode = n;
                        } else {
                            objSelectedNode = CheckForSelected(n);
                        }
                        if (objSelectedNode != null) {
                            break;
                        }
                    }
                    if (objSelectedNode != null) {
                        break;
                    }
                }
                return objSelectedNode;
            }
        }
        /// <summary>
        /// Left-side counterpart of SelectedRightNode, with the same search order and null result.
        /// </summary>
        public DoubleTreeNode SelectedLeftNode {
            get {
                DoubleTreeNode objSelectedNode = null;
                foreach (DoubleTreeGroup g in m_objGroups) {
                    foreach (DoubleTreeNode n in g.LeftNodes) {
                        if (n.IsSelected) {
                            objSelectedNode = n;
                        } else {
                            objSelectedNode = CheckForSelected(n);
                        }
                        if (objSelectedNode != null) {
                            break;
                        }
                    }
                    if (objSelectedNode != null) {
                        break;
                    }
                }
                return objSelectedNode;
            }
        }
        #endregion
        #region functions
        /// <summary>
        /// Searches only the descendants of p_objNode, depth-first, not the node itself; returns
        /// null when none is selected.
        /// </summary>
        private DoubleTreeNode CheckForSelected(DoubleTreeNode p_objNode) {
            DoubleTreeNode objSelectedNode = null;
            foreach (DoubleTreeNode n in p_objNode.Nodes) {
                if (n.IsSelected) {
                    objSelectedNode = n;
                } else {
                    objSelectedNode = CheckForSelected(n);
                }
                if (objSelectedNode != null) {
                    break;
                }
            }
            return objSelectedNode;
        }
        /// <summary>
        /// Paints in two passes over the same groups: a measuring pass that fixes the scroll size,
        /// then a drawing pass positioned around a computed middle column.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe) {
            int intNextLeftLine = 0;
            int intNextRightLine = 0;

            float fltMinLeft = 0f;
            float fltMaxRight = 0f;


            Pen p = new Pen(Color.Gray, 1);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            // go through the groups to define the size of the control
            int GroupIndex = -1;
            foreach (DoubleTreeGroup g in m_objGroups) {
                GroupIndex += 1;
                // left nodes
                foreach (DoubleTreeNode n in g.LeftNodes) {
                    // Each call returns the next free row, so rows are numbered continuously down
                    // the whole control; fltMinLeft collects the most negative text position
                    // relative to the middle column.
                    intNextLeftLine = MeasureLeftNode(n, pe.Graphics, intNextLeftLine, 0, GroupIndex, ref fltMinLeft);
                }
                foreach (DoubleTreeNode n in g.RightNodes) {
                    intNextRightLine = MeasureRightNode(n, pe.Graphics, intNextRightLine, 0, GroupIndex, ref fltMaxRight);
                }
                // Both sides restart from the taller side, so the next group begins below every
                // row of this one.
                intNextLeftLine = intNextRightLine = System.Math.Max(intNextLeftLine, intNextRightLine);
            }
            // A zero margin width is replaced once by RootLineSize + LineSize (46 by default);
            // later paints keep that value.
            if (this.AutoScrollMargin.Width == 0) {
                // give a little room
                this.AutoScrollMargin = new Size(m_intRootLineSize + m_intLineSize, 0);
            }
            // Width is the measured span plus the margin. Height counts all rows, the top offset
            // and the margin height, plus GroupIndex gaps, where GroupIndex is now the number of
            // groups minus one.
            this.AutoScrollMinSize = new Size((int)(fltMaxRight - fltMinLeft) + this.AutoScrollMargin.Width, (intNextLeftLine) * m_intItemHeight + m_intSomeRoomAtTop + this.AutoScrollMargin.Height + GroupIndex * m_intGroupMargin);

            // move the points to match the scrolling offset
            pe.Graphics.TranslateTransform(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
            
            // draw the control
            base.OnPaint(pe);

            // left lines
            intNextLeftLine = 0;
            // right lines
            intNextRightLine = 0;

            // draw the tree
            int intMiddle = 0;
            // When the content is wider than the panel, the middle column is placed so the
            // leftmost text starts half the margin from the left edge. Otherwise it is placed in
            // proportion to the left and right extents, e.g. fltMinLeft -100, fltMaxRight 300 and
            // width 800 give 100 * 800 / 400 = 200.
            if (this.AutoScrollMinSize.Width > this.Size.Width) {
                intMiddle = (int)(-1 * fltMinLeft) + this.AutoScrollMargin.Width / 2;
            } else {
                intMiddle = (int)(System.Math.Abs(fltMinLeft) * this.Size.Width / (fltMaxRight - fltMinLeft));
            }
            GroupIndex = -1;
            foreach (DoubleTreeGroup g in m_objGroups) {
                GroupIndex += 1;
                // Same top formula that DrawLeftNode uses for a row, so the root line lines up
                // with the group's first row.
                float LineTopMargin = m_intItemHeight * intNextLeftLine + GroupIndex * m_intGroupMargin + m_intSomeRoomAtTop;
                SizeF SizeFromText = pe.Graphics.MeasureString("W", this.Font);
                // The root line spans RootLineSize + LineSize centered on the middle column, e.g.
                // from middle - 23 to middle + 23 with the defaults, meeting the stubs of both
                // sides' top-level nodes.
                float fltLineX = intMiddle - (m_intRootLineSize / 2) - (m_intLineSize / 2);
                float fltLineY = LineTopMargin + SizeFromText.Height / 2;
                pe.Graphics.DrawLine(p, fltLineX, fltLineY, fltLineX + m_intRootLineSize + m_intLineSize, fltLineY);
                // left nodes
                foreach (DoubleTreeNode n in g.LeftNodes) {
                    intNextLeftLine = DrawLeftNode(n, pe.Graphics, intNextLeftLine, 0, GroupIndex, intMiddle);
                }
                // right nodes
                foreach (DoubleTreeNode n in g.RightNodes) {
                    intNextRightLine = DrawRightNode(n, pe.Graphics, intNextRightLine, 0, GroupIndex, intMiddle);
                }
                intNextLeftLine = intNextRightLine = System.Math.Max(intNextLeftLine, intNextRightLine);
            }
        }

        /// <summary>
        /// Draws one left node and then its subtree, and returns the row after the last row the
        /// subtree used; the caller passes that back in as the next node's row.
        /// </summary>
        private int DrawLeftNode(DoubleTreeNode p_objNode, Graphics p_objGraphics, int p_intNextLeftLine, int p_intNodeDepth, int p_intGroupIndex, int p_intMiddle) {
            // normal solid brush
            SolidBrush s = new SolidBrush(Color.Black);
            // setting up the lines
            Pen p = new Pen(Color.Gray, 1);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            // set up this node
            int intLinesForCurrentNode = p_intNextLeftLine + 1;
            // X where this node's stub meets its vertical connector. At depth 0 with the defaults
            // it is middle - 11 - 12 = middle - 23, the left end of the root line, and each level
            // moves it LineSize further left.
            int intNodeLeftEdge = p_intMiddle - (p_intNodeDepth * m_intLineSize) - (m_intRootLineSize / 2) - m_intLineSize / 2;
            int intNodeTopMargin = m_intItemHeight * p_intNextLeftLine + p_intGroupIndex * m_intGroupMargin + m_intSomeRoomAtTop;
            // size of the string to be writen
            SizeF SizeFromText = p_objGraphics.MeasureString(p_objNode.Text, this.Font);
            // Empty text still gets the height of a sample character, so its line sits at a normal
            // vertical position.
            if (p_objNode.Text.Length == 0) {
                SizeFromText.Height = p_objGraphics.MeasureString("W", this.Font).Height;
            }
            // location for the lines
            float fltLineX = intNodeLeftEdge,
                  fltLineY = intNodeTopMargin + SizeFromText.Height / 2;
            // draw the horixontal line for the node
            p_objGraphics.DrawLine(p, fltLineX, fltLineY, fltLineX - m_intLineSize / 2, fltLineY);

            // When a later sibling exists, a vertical line runs from this node down to that
            // sibling's row. Its length is this node's row plus all its descendants' rows, e.g.
            // two children, one with a child of its own, give 1 + (1 + 1) + (1 + 0) = 4 rows.
            if (p_objNode.NextNode != null) {
                // draw a line to the node under this one
                // get the lines for the nodes under p_objnode
                int intNewLineCount = 1;
                foreach (DoubleTreeNode n in p_objNode.Nodes) {
                    intNewLineCount += 1; // for the node.  Note that when this is called recursively, the intNodeDepth won't be the same
                    intNewLineCount += CountofNodes(n);
                }
                p_objGraphics.DrawLine(p, fltLineX, fltLineY, fltLineX, fltLineY + ((intNewLineCount) * m_intItemHeight));
            }
            // The child column is LineSize left of this node's connector, matching the children's
            // depth + 1 edge; the short segment runs from half a row below this line down to one
            // full row below it, where the first child's line is drawn.
            if (p_objNode.Nodes.Count > 0) {
                // draw a line from this node to the nodes under it
                int intStartLine = intNodeLeftEdge - m_intLineSize;
                p_objGraphics.DrawLine(p, intStartLine, fltLineY + m_intItemHeight / 2, intStartLine, fltLineY + m_intItemHeight);
            }
            // the X location of the string
            int intNodeLeft = intNodeLeftEdge - (int)(System.Math.Max(0, SizeFromText.Width)) - m_intLineSize / 2 - m_intExtraStringSpace;
            // draw the string
            StringFormat StringLeftAlignment = new StringFormat();
            // Far alignment right-aligns the text against the end of the stub.
            StringLeftAlignment.Alignment = StringAlignment.Far;
            RectangleF SizeOfWrittenText = new RectangleF(intNodeLeft, intNodeTopMargin, SizeFromText.Width, SizeFromText.Height);
            // Stored for hit testing by CheckLeftNode, in scrolled content coordinates.
            p_objNode.Bounds = SizeOfWrittenText;
            // A selected node with text is drawn inverted: the measured text region is filled with
            // the black brush, which then turns white for the string itself. Selected empty nodes
            // show no highlight.
            if (p_objNode.m_blnIsSelected && p_objNode.Text.Length > 0) {
                // highlighted string
                CharacterRange[] printrange = new CharacterRange[1];
                printrange[0] = new CharacterRange(0, p_objNode.Text.Length);
                StringLeftAlignment.SetMeasurableCharacterRanges(printrange);
                Region[] reg;
                reg = p_objGraphics.MeasureCharacterRanges(p_objNode.Text, this.Font, SizeOfWrittenText, StringLeftAlignment);
                p_objGraphics.FillRegion(s, reg[0]);
                s.Color = Color.White;
            }
            p_objGraphics.DrawString(p_objNode.Text, this.Font, s, SizeOfWrittenText, StringLeftAlignment);

            // go through the tree recursively
            foreach (DoubleTreeNode y in p_objNode.Nodes) {
                // Children are drawn in order, each starting at the row returned by the previous
                // one.
                intLinesForCurrentNode = DrawLeftNode(y, p_objGraphics, intLinesForCurrentNode, p_intNodeDepth + 1, p_intGroupIndex, p_intMiddle);
            }
            s.Dispose();
            // we return to the function that calls this one the last node line count
            return intLinesForCurrentNode;
        }

        /// <summary>
        /// Mirror of DrawLeftNode for the right tree: stubs extend rightward, each depth moves
        /// LineSize to the right, and the text starts after the stub.
        /// </summary>
        private int DrawRightNode(DoubleTreeNode p_objNode, Graphics p_objGraphics, int p_intNextRightLine, int p_intNodeDepth, int p_intGroupIndex, int p_intMiddle) {
            SolidBrush s = new SolidBrush(Color.Black);
            Pen p = new Pen(Color.Gray, 1);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            int intLinesForCurrentNode = p_intNextRightLine + 1;
            // At depth 0 with the defaults this is middle + 11 + 12 = middle + 23, the right end
            // of the root line.
            int intNodeLeftEdge = p_intMiddle + (m_intRootLineSize / 2) + p_intNodeDepth * m_intLineSize + m_intLineSize / 2;
            int intNodeTopMargin = m_intItemHeight * p_intNextRightLine + p_intGroupIndex * m_intGroupMargin + m_intSomeRoomAtTop;
            SizeF SizeFromText = p_objGraphics.MeasureString(p_objNode.Text, this.Font);
            if (p_objNode.Text.Length == 0) {
                SizeFromText.Height = p_objGraphics.MeasureString("W", this.Font).Height;
            }

            float fltLineX = intNodeLeftEdge,
                  fltLineY = intNodeTopMargin + SizeFromText.Height / 2;

            p_objGraphics.DrawLine(p, fltLineX, fltLineY, fltLineX + m_intLineSize / 2, fltLineY);

            // Same sibling connector and row count as in DrawLeftNode.
            if (p_objNode.NextNode != null) {
                // draw a line to the node under this one
                // get the lines for the nodes under p_objnode
                int intNewLineCount = 1;
                foreach (DoubleTreeNode n in p_objNode.Nodes) {
                    intNewLineCount += 1; // for the node.  Note that when this is called recursively, the intNodeDepth won't be the same
                    intNewLineCount += CountofNodes(n);
                }
                p_objGraphics.DrawLine(p, fltLineX, fltLineY, fltLineX, fltLineY + ((intNewLineCount) * m_intItemHeight));
            }
            if (p_objNode.Nodes.Count > 0) {
                // draw a line from this node to the nodes under it
                int intStartLine = intNodeLeftEdge + m_intLineSize;
                p_objGraphics.DrawLine(p, intStartLine, fltLineY + m_intItemHeight / 2, intStartLine, fltLineY + m_intItemHeight);

            }
            // Text begins LineSize / 2 + the extra space right of the connector, just after the
            // stub.
            int intNodeLeft = intNodeLeftEdge + (m_intLineSize / 2) + m_intExtraStringSpace;
            StringFormat StringLeftAlignment = new StringFormat();
            StringLeftAlignment.Alignment = StringAlignment.Near;
            RectangleF SizeOfWrittenText = new RectangleF(intNodeLeft, intNodeTopMargin, SizeFromText.Width, SizeFromText.Height);
            p_objNode.Bounds = SizeOfWrittenText;
            if (p_objNode.m_blnIsSelected && p_objNode.Text.Length > 0) {
                // highlighted string
                CharacterRange[] printrange = new CharacterRange[1];
                printrange[0] = new CharacterRange(0, p_objNode.Text.Length);
                StringLeftAlignment.SetMeasurableCharacterRanges(printrange);
                Region[] reg;
                reg = p_objGraphics.MeasureCharacterRanges(p_objNode.Text, this.Font, SizeOfWrittenText, StringLeftAlignment);
                p_objGraphics.FillRegion(s, reg[0]);
                s.Color = Color.White;
            }
            p_objGraphics.DrawString(p_objNode.Text, this.Font, s, SizeOfWrittenText, StringLeftAlignment);
            foreach (DoubleTreeNode y in p_objNode.Nodes) {
                intLinesForCurrentNode = DrawRightNode(y, p_objGraphics, intLinesForCurrentNode, p_intNodeDepth + 1, p_intGroupIndex, p_intMiddle);
            }
            s.Dispose();
            return intLinesForCurrentNode;
        }

        /// <summary>
        /// Walks the same rows as DrawLeftNode without drawing, with positions relative to a middle
        /// column at 0; returns the next free row and lowers p_fltMinLeft to the leftmost text
        /// edge.
        /// </summary>
        private int MeasureLeftNode(DoubleTreeNode p_objNode, Graphics p_objGraphics, int p_intNextLeftLine, int p_intNodeDepth, int p_intGroupIndex, ref float p_fltMinLeft) {
            // set up this node
            int intLinesForCurrentNode = p_intNextLeftLine + 1;
            int intNodeLeftEdge = 0;
            int intNodeLeftLineEnd = intNodeLeftEdge - (p_intNodeDepth * m_intLineSize) - (m_intRootLineSize / 2);
            // size of the string to be writen
            SizeF SizeFromText = p_objGraphics.MeasureString(p_objNode.Text, this.Font);
            // For depth 0 and text 50 wide with the defaults: -11 - 50 - 24 - 2 = -87, the same
            // offset DrawLeftNode gives (-23 - 12 - 50 - 2).
            int intNodeLeft = intNodeLeftLineEnd - (int)SizeFromText.Width - m_intLineSize - m_intExtraStringSpace;

            // make sure we have the correct size for the whole tree
            p_fltMinLeft = System.Math.Min(intNodeLeft, p_fltMinLeft);

            // go through the tree recursively
            foreach (DoubleTreeNode y in p_objNode.Nodes) {
                intLinesForCurrentNode = MeasureLeftNode(y, p_objGraphics, intLinesForCurrentNode, p_intNodeDepth + 1, p_intGroupIndex, ref p_fltMinLeft);
            }
            return intLinesForCurrentNode;
        }
        /// <summary>
        /// Right-side counterpart: raises p_fltMaxRight to the farthest text end, e.g. 11 + 24 + 2
        /// + 50 = 87 for depth 0 and text 50 wide, matching DrawRightNode.
        /// </summary>
        private int MeasureRightNode(DoubleTreeNode p_objNode, Graphics p_objGraphics, int p_intNextRightLine, int p_intNodeDepth, int p_intGroupIndex, ref float p_fltMaxRight) {
            // set up this node
            int intLinesForCurrentNode = p_intNextRightLine + 1;
            int intNodeLeftEdge = 0;
            int intNodeRightLineEnd = intNodeLeftEdge + (p_intNodeDepth * m_intLineSize) + (m_intRootLineSize / 2);
            // size of the string to be writen
            SizeF SizeFromText = p_objGraphics.MeasureString(p_objNode.Text, this.Font);
            int intNodeRight = intNodeRightLineEnd + m_intLineSize + m_intExtraStringSpace + (int)SizeFromText.Width;

            p_fltMaxRight = System.Math.Max(p_fltMaxRight, intNodeRight);
            // go through the tree recursively
            foreach (DoubleTreeNode y in p_objNode.Nodes) {
                intLinesForCurrentNode = MeasureRightNode(y, p_objGraphics, intLinesForCurrentNode, p_intNodeDepth + 1, p_intGroupIndex, ref p_fltMaxRight);
            }
            return intLinesForCurrentNode;
        }

        /// <summary>
        /// Counts every descendant of p_objNode but not the node itself: its direct children plus
        /// each child's own count.
        /// </summary>
        private int CountofNodes(DoubleTreeNode p_objNode) {
            int intReturn = p_objNode.Nodes.Count;

            foreach (DoubleTreeNode n in p_objNode.Nodes) {
                intReturn += CountofNodes(n);
            }

            return intReturn;
        }

        /// <summary>
        /// Runs only when CausesValidation is true and the owning form validates; otherwise the
        /// click changes nothing.
        /// </summary>
        private void DoubleTree_Click(object sender, System.EventArgs e) {

            if (this.CausesValidation) {
                if (this.FindForm().Validate()) {
        #region Click Code
                // The found flags are shared with CheckLeftNode and CheckRightNode and must be
                // cleared before searching.
                m_blnLeftNodeFound = false;
                m_blnRightNodeFound = false;

                DoubleTreeNode objFoundNode = null;
                DoubleTreeGroup objFoundGroup = null;

                // The mouse position is read when the click is handled and converted to client
                // coordinates.
                Point ptMouseLoc = this.PointToClient(Control.MousePosition);

                // Each group's left trees are searched before its right trees, and the search
                // stops at the first hit; the Check method has already flagged the hit node as
                // selected.
                foreach (DoubleTreeGroup g in m_objGroups) {
                    foreach (DoubleTreeNode n in g.LeftNodes) {
                        // objFoundNode is overwritten for every tree, so after the loops it holds
                        // a node only when a found flag was set.
                        objFoundNode = CheckLeftNode(n, ptMouseLoc);
                        if (m_blnLeftNodeFound) {
                            objFoundGroup = g;
                            break;
                        }
                    }
                    if (m_blnLeftNodeFound) {
                        break;
                    }
                    foreach (DoubleTreeNode n in g.RightNodes) {
                        objFoundNode = CheckRightNode(n, ptMouseLoc);
                        if (m_blnRightNodeFound) {
                            objFoundGroup = g;
                            break;
                        }
                    }
                    if (m_blnRightNodeFound) {
                        break;
                    }
                }

                // clear all the smelected nodes except the one next to the found node
                if (m_blnLeftNodeFound) {
                    foreach (DoubleTreeGroup g in m_objGroups) {
                        foreach (DoubleTreeNode n in g.LeftNodes) {
                            ClearNodes(n, objFoundNode);
                        }
                        // Without cross-group selection, right nodes outside the clicked node's
                        // group are cleared, and any right selection already in that group is
                        // kept.
                        if (!m_blnAllowSelectionFromDifferentGroups) {
                            foreach (DoubleTreeNode n in g.RightNodes) {
                                ClearNodes(n, objFoundNode.DoubleTreeGroup);
                            }
                            // This is checked on each pass of the group loop and fires once no
                            // right node is selected anywhere, possibly only after a later group's
                            // selection has been cleared. The new selection then keeps
                            // SelectedRightNode non-null, so it runs at most once per click.
                            if (SelectedRightNode == null && objFoundGroup.RightNodes.Count > 0) {
                                objFoundGroup.RightNodes[0].m_blnIsSelected = true;
                                if (RightItemChosen != null) {
                                    RightItemChosen(objFoundGroup, objFoundGroup.RightNodes[0]);
                                }
                            }
                        }
                    }
                    // Repaints before notifying; any automatic right selection above is announced
                    // before LeftItemChosen.
                    base.Invalidate();
                    if (LeftItemChosen != null) {
                        LeftItemChosen(objFoundGroup, objFoundNode);
                    }
                } else if (m_blnRightNodeFound) {
                    foreach (DoubleTreeGroup g in m_objGroups) {
                        foreach (DoubleTreeNode n in g.RightNodes) {
                            ClearNodes(n, objFoundNode);
                        }
                        if (!m_blnAllowSelectionFromDifferentGroups) {
                            foreach (DoubleTreeNode n in g.LeftNodes) {
                                ClearNodes(n, objFoundNode.DoubleTreeGroup);
                            }
                            if (SelectedLeftNode == null && objFoundGroup.LeftNodes.Count > 0) {
                                objFoundGroup.LeftNodes[0].m_blnIsSelected = true;
                                if (LeftItemChosen != null) {
                                    LeftItemChosen(objFoundGroup, objFoundGroup.LeftNodes[0]);
                                }
                            }
                        }
                    }
                    base.Invalidate();
                    if (RightItemChosen != null) {
                        RightItemChosen(objFoundGroup, objFoundNode);
                    }
                }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Depth-first hit test of one left tree. The mouse point is shifted by the scroll offset
        /// into content coordinates, because Bounds were stored while drawing under the same
        /// translation. On a hit it flags the node selected and sets m_blnLeftNodeFound, which also
        /// stops the search in later trees.
        /// </summary>
        private DoubleTreeNode CheckLeftNode(DoubleTreeNode p_objNode, Point p_ptMouseLoc) {
            DoubleTreeNode objFoundNode = null;
            if (p_objNode.Bounds.Contains(p_ptMouseLoc.X - this.AutoScrollPosition.X, p_ptMouseLoc.Y - this.AutoScrollPosition.Y)) {
                p_objNode.m_blnIsSelected = true;
                m_blnLeftNodeFound = true;
                objFoundNode = p_objNode;
            }
            // Children are searched only when this node missed; once the flag is set, the loop
            // stops and the match is returned.
            if (!m_blnLeftNodeFound) {
                foreach (DoubleTreeNode n in p_objNode.Nodes) {
                    objFoundNode = CheckLeftNode(n, p_ptMouseLoc);
                    if (m_blnLeftNodeFound) {
                        break;
                    }
                }
            }

            return objFoundNode;
        }
        /// <summary>
        /// Right-side counterpart of CheckLeftNode, using m_blnRightNodeFound.
        /// </summary>
        private DoubleTreeNode CheckRightNode(DoubleTreeNode p_objNode, Point p_ptMouseLoc) {
            DoubleTreeNode objFoundNode = null;
            if (p_objNode.Bounds.Contains(p_ptMouseLoc.X - this.AutoScrollPosition.X, p_ptMouseLoc.Y - this.AutoScrollPosition.Y)) {
                p_objNode.m_blnIsSelected = true;
                m_blnRightNodeFound = true;
                objFoundNode = p_objNode;
            }
            if (!m_blnRightNodeFound) {
                foreach (DoubleTreeNode n in p_objNode.Nodes) {
                    objFoundNode = CheckRightNode(n, p_ptMouseLoc);
                    if (m_blnRightNodeFound) {
                        break;
                    }
                }
            }

            return objFoundNode;
        }
        /// <summary>
        /// Clears the flag on p_objNode and all its descendants except p_objFoundNode, compared
        /// with Equals; passing a node from another tree clears the whole tree.
        /// </summary>
        private void ClearNodes(DoubleTreeNode p_objNode, DoubleTreeNode p_objFoundNode) {
            if (p_objNode.Equals(p_objFoundNode) == false) {
                p_objNode.m_blnIsSelected = false;
            }
            foreach (DoubleTreeNode n in p_objNode.Nodes) {
                ClearNodes(n, p_objFoundNode);
            }
        }
        /// <summary>
        /// Overload that clears every node in the subtree whose group differs from p_objFoundGroup,
        /// so nodes of that group keep their flags.
        /// </summary>
        private void ClearNodes(DoubleTreeNode p_objNode, DoubleTreeGroup p_objFoundGroup) {
            if (p_objNode.DoubleTreeGroup.Equals(p_objFoundGroup) == false) {
                p_objNode.m_blnIsSelected = false;
            }
            foreach (DoubleTreeNode n in p_objNode.Nodes) {
                ClearNodes(n, p_objFoundGroup);
            }
        }
        #endregion

        #region event handlers for nodes
        /// <summary>
        /// A newly added left node becomes the only selected left node across all groups; no event
        /// is raised and right selections are untouched.
        /// </summary>
        private void m_objGroups_LeftNodeAddedToGroup(DoubleTreeNode p_objNewNode, DoubleTreeGroup p_objGroup) {
            p_objNewNode.m_blnIsSelected = true;
            foreach (DoubleTreeGroup g in m_objGroups) {
                foreach (DoubleTreeNode n in g.LeftNodes) {
                    ClearNodes(n, p_objNewNode);
                }
            }
            base.Invalidate();
        }
        /// <summary>
        /// Right-side counterpart: the new right node becomes the only selected right node.
        /// </summary>
        private void m_objGroups_RightNodeAddedToGroup(DoubleTreeNode p_objNewNode, DoubleTreeGroup p_objGroup) {
            p_objNewNode.m_blnIsSelected = true;
            foreach (DoubleTreeGroup g in m_objGroups) {
                foreach (DoubleTreeNode n in g.RightNodes) {
                    ClearNodes(n, p_objNewNode);
                }
            }
            base.Invalidate();
        }
        /// <summary>
        /// A new group's first left node and first right node each become the only selection on
        /// their side, and the matching events are raised with the new group; a side with no nodes
        /// keeps its current selection.
        /// </summary>
        private void m_objGroups_GroupAdded(DoubleTreeGroup p_objNewGroup) {
            if (p_objNewGroup.LeftNodes.Count > 0) {
                p_objNewGroup.LeftNodes[0].m_blnIsSelected = true;
                foreach (DoubleTreeGroup g in m_objGroups) {
                    foreach (DoubleTreeNode n in g.LeftNodes) {
                        ClearNodes(n, p_objNewGroup.LeftNodes[0]);
                    }
                }
                if (LeftItemChosen != null) {
                    LeftItemChosen(p_objNewGroup, p_objNewGroup.LeftNodes[0]);
                }
            }
            if (p_objNewGroup.RightNodes.Count > 0) {
                p_objNewGroup.RightNodes[0].m_blnIsSelected = true;
                foreach (DoubleTreeGroup g in m_objGroups) {
                    foreach (DoubleTreeNode n in g.RightNodes) {
                        ClearNodes(n, p_objNewGroup.RightNodes[0]);
                    }
                }
                if (RightItemChosen != null) {
                    RightItemChosen(p_objNewGroup, p_objNewGroup.RightNodes[0]);
                }
            }
            base.Invalidate();
        }
        private void m_objGroups_NodeChanged() {
            // Changed nodes only need a repaint, because layout is recomputed on every paint.
            base.Invalidate();
        }

        private void DoubleTree_Resize(object sender, System.EventArgs e) {
            // Resizing can move the middle column, which depends on the panel width, so a repaint
            // is needed.
            base.Invalidate();
        }

        private void m_objGroups_NodeRemoved(DoubleTreeNode p_objNode) {
            // Removal only repaints; no other node is selected in place of a removed one.
            base.Invalidate();
        }

        private void m_objGroups_GroupRemoved(DoubleTreeGroup p_objGroup) {
            base.Invalidate();
        }


        #endregion
		}
}
