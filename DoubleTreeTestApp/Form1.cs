/*
 * A Windows Forms test window hosts a DoubleTree control beside two text boxes and two buttons.
 * Adding builds one group and appends it to the control's Groups. Its left side lists four people,
 * each with email child nodes, and its right side lists two locations with phone child nodes.
 * Choosing an item on either side copies its text into that side's box, and editing a box writes
 * its text to the node the control reports as selected on that side. Deleting removes the group
 * that owns the selected left node.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DoubleTree;

namespace DoubleTreeTestApp
{
	public class Form1 : System.Windows.Forms.Form
	{
		private DoubleTree.DoubleTree doubleTree1;
		private System.Windows.Forms.Button cmdAddFamily;
		private System.Windows.Forms.Button cmdDeleteFamily;
		private System.Windows.Forms.TextBox txtLeftText;
		private System.Windows.Forms.TextBox txtRightText;
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			components = null;
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The constructor sets components to null and nothing assigns it afterwards, so only
			// the base disposal does work here.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.doubleTree1 = new DoubleTree.DoubleTree();
			this.cmdAddFamily = new System.Windows.Forms.Button();
			this.cmdDeleteFamily = new System.Windows.Forms.Button();
			this.txtLeftText = new System.Windows.Forms.TextBox();
			this.txtRightText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// doubleTree1
			// 
			this.doubleTree1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.doubleTree1.AutoScroll = true;
			this.doubleTree1.AutoScrollMinSize = new System.Drawing.Size(0, -8);
			this.doubleTree1.BackColor = System.Drawing.SystemColors.Window;
			this.doubleTree1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.doubleTree1.Location = new System.Drawing.Point(168, 48);
			this.doubleTree1.Name = "doubleTree1";
			this.doubleTree1.RootLineSize = 12;
			this.doubleTree1.Size = new System.Drawing.Size(312, 192);
			this.doubleTree1.TabIndex = 0;
			this.doubleTree1.RightItemChosen += new DoubleTree.ItemChosenEvent(this.doubleTree1_RightItemChosen);
			this.doubleTree1.LeftItemChosen += new DoubleTree.ItemChosenEvent(this.doubleTree1_LeftItemChosen);
			// 
			// cmdAddFamily
			// 
			this.cmdAddFamily.Location = new System.Drawing.Point(232, 8);
			this.cmdAddFamily.Name = "cmdAddFamily";
			this.cmdAddFamily.Size = new System.Drawing.Size(80, 23);
			this.cmdAddFamily.TabIndex = 1;
			this.cmdAddFamily.Text = "Add Family";
			this.cmdAddFamily.Click += new System.EventHandler(this.cmdAddFamily_Click);
			// 
			// cmdDeleteFamily
			// 
			this.cmdDeleteFamily.Location = new System.Drawing.Point(328, 8);
			this.cmdDeleteFamily.Name = "cmdDeleteFamily";
			this.cmdDeleteFamily.Size = new System.Drawing.Size(88, 23);
			this.cmdDeleteFamily.TabIndex = 2;
			this.cmdDeleteFamily.Text = "Delete Family";
			this.cmdDeleteFamily.Click += new System.EventHandler(this.cmdDeleteFamily_Click);
			// 
			// txtLeftText
			// 
			this.txtLeftText.Location = new System.Drawing.Point(8, 48);
			this.txtLeftText.Name = "txtLeftText";
			this.txtLeftText.Size = new System.Drawing.Size(152, 20);
			this.txtLeftText.TabIndex = 3;
			this.txtLeftText.Text = "";
			this.txtLeftText.TextChanged += new System.EventHandler(this.txtLeftText_TextChanged);
			// 
			// txtRightText
			// 
			this.txtRightText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.txtRightText.Location = new System.Drawing.Point(488, 48);
			this.txtRightText.Name = "txtRightText";
			this.txtRightText.Size = new System.Drawing.Size(152, 20);
			this.txtRightText.TabIndex = 4;
			this.txtRightText.Text = "";
			this.txtRightText.TextChanged += new System.EventHandler(this.txtRightText_TextChanged);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(656, 253);
			this.Controls.Add(this.txtRightText);
			this.Controls.Add(this.txtLeftText);
			this.Controls.Add(this.cmdDeleteFamily);
			this.Controls.Add(this.cmdAddFamily);
			this.Controls.Add(this.doubleTree1);
			this.Name = "Form1";
			this.Text = "Form1";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void cmdAddFamily_Click(object sender, System.EventArgs e)
		{
			// A group keeps two separate node lists, LeftNodes and RightNodes, and each list can
			// hold its own nested children.
			DoubleTreeGroup objNewGroup = new DoubleTreeGroup();

			DoubleTreeNode objPapaNode = new DoubleTreeNode("Father");
			DoubleTreeNode objSonNode = new DoubleTreeNode("father@home.example");
			objNewGroup.LeftNodes.Add(objPapaNode);
			objPapaNode.Nodes.Add(objSonNode);

			// Reassigning the local variable only changes what it points to, so the first email
			// node stays in Father's Nodes.
			objSonNode = new DoubleTreeNode("father@work.example");
			objPapaNode.Nodes.Add(objSonNode);

			objPapaNode = new DoubleTreeNode("Mother");
			objSonNode = new DoubleTreeNode("mother@home.example");
			objNewGroup.LeftNodes.Add(objPapaNode);
			objPapaNode.Nodes.Add(objSonNode);

			objPapaNode = new DoubleTreeNode("Daughter");
			objSonNode = new DoubleTreeNode("daughter@home.example");
			objNewGroup.LeftNodes.Add(objPapaNode);
			objPapaNode.Nodes.Add(objSonNode);

			objPapaNode = new DoubleTreeNode("Son");
			objSonNode = new DoubleTreeNode("son@home.example");
			objNewGroup.LeftNodes.Add(objPapaNode);
			objPapaNode.Nodes.Add(objSonNode);

			DoubleTreeNode objHomeAddrNode = new DoubleTreeNode("Home: 120 Elm Street, Smalltown, USA");
			DoubleTreeNode objMainPhoneNode = new DoubleTreeNode("Parent Line: (212) 555-1212");
			objNewGroup.RightNodes.Add(objHomeAddrNode);
			objHomeAddrNode.Nodes.Add(objMainPhoneNode);

			objMainPhoneNode = new DoubleTreeNode("Kids Line: (212) 555-1213");
			objHomeAddrNode.Nodes.Add(objMainPhoneNode);

			// objMainPhoneNode now refers to the second phone node, so the extension becomes a
			// third level beneath it.
			DoubleTreeNode objExtNode = new DoubleTreeNode("Ext 1234");
			objMainPhoneNode.Nodes.Add(objExtNode);

			objHomeAddrNode = new DoubleTreeNode("Vacation: 2001 Lake Shore Ave, Beachtown, USA");
			objNewGroup.RightNodes.Add(objHomeAddrNode);

			objMainPhoneNode = new DoubleTreeNode("(719) 555-1212");
			objHomeAddrNode.Nodes.Add(objMainPhoneNode);

			// Each click builds a fresh group, so repeated clicks append duplicate families.
			doubleTree1.Groups.Add(objNewGroup);
		}

		private void doubleTree1_LeftItemChosen(DoubleTreeGroup p_objGroup, DoubleTreeNode p_objNode)
		{
			this.txtLeftText.Text = p_objNode.Text;
		}

		private void doubleTree1_RightItemChosen(DoubleTreeGroup p_objGroup, DoubleTreeNode p_objNode)
		{
			this.txtRightText.Text = p_objNode.Text; 
		}

		private void cmdDeleteFamily_Click(object sender, System.EventArgs e)
		{
			// With no left selection the click does nothing, and a selection only on the right
			// side never deletes anything.
			if (doubleTree1.SelectedLeftNode != null)
			{
				doubleTree1.Groups.Remove(doubleTree1.SelectedLeftNode.DoubleTreeGroup);
			}
		}

		private void txtLeftText_TextChanged(object sender, System.EventArgs e)
		{
			// Setting the box in the chosen-item handler also raises this event, so that text is
			// written back to the selected left node.
			if (doubleTree1.SelectedLeftNode != null)
			{
				doubleTree1.SelectedLeftNode.Text = this.txtLeftText.Text;
			}
		}

		private void txtRightText_TextChanged(object sender, System.EventArgs e)
		{
			// With no right selection, an edit changes only the box and not the tree.
			if (doubleTree1.SelectedRightNode != null)
			{
				doubleTree1.SelectedRightNode.Text = this.txtRightText.Text;
			}
		}
	}
}
