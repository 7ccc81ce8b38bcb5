/*
 * A window that lists the moves of a shogi game tree as rows in a list view and keeps the selected
 * row in step with the tree's current position. The constructor and the tree's change events all
 * call KifuListUpdated, which rebuilds the rows from the node list but keeps the leading rows that
 * still match, then selects the row at the tree's index. Picking a row moves the tree to that node
 * when the tree allows GUI moves, and otherwise snaps the selection back. A right click fills a
 * menu with the sibling moves of the current node so the user can switch variation. Both the
 * selection handler and the rebuild take one reentrancy lock and return early when it yields null,
 * so selection events raised during a rebuild do not call back into the tree.
 */
namespace WhaleLibrary.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Ragnarok;
    using Ragnarok.Forms;
    using Ragnarok.Forms.Bindings;
    using Ragnarok.Shogi;
    using Ragnarok.Utility;
    using WhaleLibrary.Model;
    using WhaleLibrary.ViewModel;

    public class KifuForm : Form
    {
        private readonly static Color SelectedColor = Color.FromArgb(0x33, 0x99, 0xff);
        private readonly BindingsCollection bindings;
        private readonly MoveNodeTree tree;
        /// <summary>
        /// Shared by the selection handler and the rebuild; whichever runs inside the other gets a
        /// null result and returns.
        /// </summary>
        private readonly ReentrancyLock lck = new ReentrancyLock();
        /// <summary>
        /// Refilled on each right click with the current node's sibling moves.
        /// </summary>
        private readonly ContextMenuStrip moveSelectMenu;
        private IContainer components;
        private SplitContainer splitContainer;
        private TextBox commentTextBox;
        private ListView kifuListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;

        public KifuForm(KifuFormViewModel model)
        {
            this.InitializeComponent();
            ViewUtil.InitializeForm(this);
            bindings = new BindingsCollection(this);
            tree = model.NodeTree;
            // Both events lead to the same full list rebuild; they are detached again in
            // OnHandleDestroyed.
            tree.ViewBoardChanged += kifuList_KifuListUpdated;
            tree.NodeTreeChanged += kifuList_KifuListUpdated;

            kifuListView.SelectedIndexChanged += kifuListBox_SelectedIndexChanged;
            kifuListView.MouseDown += kifuListBox_MouseDown;
            moveSelectMenu = new ContextMenuStrip { AutoSize = true };
            kifuListView.ContextMenuStrip = moveSelectMenu;

            ViewUtil.LoadLocationAndSize(this, model.Settings, bindings, "AS_KifuFormOpened", "AS_KifuFormLocation", "AS_KifuFormSize");

            // Fill the list once so the form opens showing the tree's current state.
            KifuListUpdated();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Detach so later tree changes no longer reach this form's controls.
            tree.ViewBoardChanged -= kifuList_KifuListUpdated;
            tree.NodeTreeChanged -= kifuList_KifuListUpdated;
            base.OnHandleDestroyed(e);
        }

        private void kifuListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (var result = lck.Lock())
            {
                if (result == null)
                    return;

                // When GUI moves are allowed the clicked row becomes the tree's position;
                // otherwise the row at the tree's index is reselected, undoing the click.
                if (tree.CanMakeMoveByGui)
                {
                    var indices = this.kifuListView.SelectedIndices;
                    if (indices.Count > 0)
                    {
                        // Clamped to the last node; e.g. with 10 nodes and row 12 selected, index
                        // 9 is used.
                        int index = Math.Min(tree.NodeListCount - 1, indices[0]);
                        tree.SetNodeListIndex(index, false);
                    }
                }
                else
                {
                    int i = tree.NodeListIndex;
                    // Skips the reselect when the list has fewer rows than the tree's index.
                    if (i < kifuListView.Items.Count)
                    {
                        kifuListView.Items[i].Selected = true;
                        kifuListView.FocusedItem = kifuListView.Items[i];
                    }
                }

                this.Refresh();
            }
        }

        private void kifuList_KifuListUpdated(object sender, EventArgs e)
        {
            KifuListUpdated();
        }

        private void KifuListUpdated()
        {
            this.UIProcess(() =>
            {
                using (var result = lck.Lock())
                {
                    if (result == null)
                        return;

                    // This index picks the row that is selected after the rebuild.
                    int index = tree.NodeListIndex;

                    // Rows are built for every node first, then compared with the existing rows so
                    // unchanged ones stay in place.
                    var items = this.tree.NodeList.Select(node => this.CreateItem(node)).ToArray();

                    try
                    {
                        if (kifuListView.IsDisposed)
                            return;

                        kifuListView.BeginUpdate();

                        // Find the length of the common prefix; e.g. with old rows A B C D and new
                        // rows A B X, equalIndex stops at 2.
                        int count = Math.Min(kifuListView.Items.Count, items.Count());
                        int equalIndex;
                        for (equalIndex = 0; equalIndex < count; equalIndex++)
                        {
                            if (!EqualsListViewItem(kifuListView.Items[equalIndex], items[equalIndex]))
                                break;
                        }

                        // Remove rows from the end down to equalIndex; counting down keeps the
                        // lower indices valid. In the example D and then C go.
                        for (int j = kifuListView.Items.Count; --j >= equalIndex; )
                        {
                            kifuListView.Items.RemoveAt(j);
                        }

                        // Append the new rows after the prefix, here X at index 2.
                        for (int j = equalIndex; j < items.Count(); j++)
                        {
                            kifuListView.Items.Add(items[j]);
                        }

                        // Selecting raises SelectedIndexChanged, but that handler returns at once
                        // because this method holds the lock.
                        kifuListView.Items[index].Selected = true;
                        kifuListView.FocusedItem = kifuListView.Items[index];
                    }
                    finally
                    {
                        // Pairs with BeginUpdate so the list view redraws once after all the
                        // changes.
                        kifuListView.EndUpdate();
                    }
                }
            });
        }

        /// <summary>
        /// Builds one row whose four columns match the headers: a plus when the parent has more
        /// than one child move, the move number, the move text or a label for the starting
        /// position, and this move's time over the running total. Rows off the main line get a
        /// light gray background.
        /// </summary>
        private ListViewItem CreateItem(MoveNode node)
        {
            int count = node.PrevNode?.NextNodes?.Count ?? 0;//変化があったら「＋」
            var moveText = node.Move == null ? "初期局面" : node.Move.ToString();

            Color foreColor = kifuListView.ForeColor;
            Color backColor = node.IsMain ? kifuListView.BackColor : Color.LightGray;
            return new ListViewItem(new string[] 
            { 
                count > 1 ? "+" : ""
                ,node.MoveCount.ToString()
                ,moveText
                ,string.Format("{0:mm\\:ss}/{1:hh\\:mm\\:ss}", node.Duration, node.TotalDuration)
            }
            ,null
            ,foreColor
            ,backColor
            ,kifuListView.Font);
        }

        /// <summary>
        /// Compares rows by their own colors and text and by each sub-item's colors and text; fonts
        /// are not compared.
        /// </summary>
        private bool EqualsListViewItem(ListViewItem x, ListViewItem y)
        {
            if (x.SubItems.Count != y.SubItems.Count)
                return false;

            if (x.ForeColor != y.ForeColor
                || x.BackColor != y.BackColor
                || x.Text != y.Text)
                return false;

            for (int i = 0; i < x.SubItems.Count; i++)
            {
                if (x.SubItems[i].ForeColor != y.SubItems[i].ForeColor
                    || x.SubItems[i].BackColor != y.SubItems[i].BackColor
                    || x.SubItems[i].Text != y.SubItems[i].Text)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only right clicks while GUI moves are allowed touch the menu. Old items are cleared
        /// before the sibling check, so with no variation the menu opens empty; otherwise the
        /// main-line move comes first and is marked, and the child the parent currently points at
        /// is bold.
        /// </summary>
        private void kifuListBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (tree.CanMakeMoveByGui == false)
                    return;

                moveSelectMenu.Items.Clear();

                var parent = tree.CurrNode.PrevNode;
                if (parent == null || parent.NextNodes.Count() <= 1)
                    return;

                // SelectWithIndex keeps each child's original position, so sorting by IsMain does
                // not change the index handed to the click handler.
                parent.NextNodes.SelectWithIndex((c, i) => new { Node = c, Index = i })
                    .OrderByDescending(c => c.Node.IsMain)
                    .ForEach(child =>
                    {
                        var text = child.Node.Move.ToString();
                        if (child.Node.IsMain)
                            text += "　[本譜]";
                        var item = new ToolStripMenuItem(text, null, (_, _) => MoveSelectMenu_OnClick(parent, child.Index));
                        if (child.Index == parent.NextNodeIndex)
                            item.Font = new Font(item.Font, FontStyle.Bold);
                        moveSelectMenu.Items.Add(item);
                    });
            }
        }

        /// <summary>
        /// Points the parent at the chosen child, moves the tree there, and rebuilds the list from
        /// the tree's node list.
        /// </summary>
        void MoveSelectMenu_OnClick(MoveNode node, int index)
        {
            node.NextNodeIndex = index;
            tree.SetCurrNode(node.NextNode);

            KifuListUpdated();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer = new SplitContainer();
            this.kifuListView = new ListView();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.commentTextBox = new TextBox();
            ((ISupportInitialize)this.splitContainer).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            base.SuspendLayout();
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.FixedPanel = FixedPanel.Panel2;
            this.splitContainer.Location = new Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.AutoScroll = true;
            this.splitContainer.Panel1.Controls.Add(this.kifuListView);
            this.splitContainer.Panel2.AutoScroll = true;
            this.splitContainer.Panel2.Controls.Add(this.commentTextBox);
            this.splitContainer.Size = new Size(0xfd, 0x13d);
            this.splitContainer.SplitterDistance = 0x103;
            this.splitContainer.TabIndex = 0;            
            this.kifuListView.Columns.AddRange(new ColumnHeader[] { this.columnHeader4, this.columnHeader1, this.columnHeader2, this.columnHeader3 });
            this.kifuListView.Dock = DockStyle.Fill;
            this.kifuListView.FullRowSelect = true;
            this.kifuListView.HideSelection = false;
            this.kifuListView.Location = new Point(0, 0);
            this.kifuListView.MultiSelect = false;
            this.kifuListView.Name = "kifuListView";
            this.kifuListView.ShowGroups = false;
            this.kifuListView.Size = new Size(0xfd, 0x103);
            this.kifuListView.TabIndex = 0;
            this.kifuListView.UseCompatibleStateImageBehavior = false;
            this.kifuListView.View = System.Windows.Forms.View.Details;
            this.columnHeader4.Text = "+";
            this.columnHeader4.Width = 20;
            this.columnHeader1.Text = "手数";
            this.columnHeader1.Width = 0x2d;
            this.columnHeader2.Text = "指し手";
            this.columnHeader2.Width = 100;
            this.columnHeader3.Text = "思考時間";
            this.columnHeader3.Width = 100;
            this.commentTextBox.Dock = DockStyle.Fill;
            this.commentTextBox.Location = new Point(0, 0);
            this.commentTextBox.Margin = new Padding(0);
            this.commentTextBox.Multiline = true;
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.ReadOnly = true;
            this.commentTextBox.ScrollBars = ScrollBars.Both;
            this.commentTextBox.Size = new Size(0xfd, 0x36);
            this.commentTextBox.TabIndex = 8;
            this.commentTextBox.MouseDown += kifuListBox_MouseDown;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0xfd, 0x13d);
            base.Controls.Add(this.splitContainer);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "KifuForm";
            base.ShowInTaskbar = false;
            this.Text = "棋譜";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((ISupportInitialize)this.splitContainer).EndInit();
            this.splitContainer.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
