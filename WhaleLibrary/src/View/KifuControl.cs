/*
 * Shows the move list of the shared node tree in a virtual-mode list view and keeps the list's
 * selection in step with the tree's current node. OnLoad and the tree's NodeListChanged event both
 * run KifuListUpdated, which resizes the virtual list and reselects the current index.
 * RetrieveVirtualItem builds each row on demand from a tree node. When moves may be made from the
 * GUI, a row click moves the tree's current index; otherwise the selection goes back to the
 * current row. A right-click lists the sibling branches of the current node, and picking one
 * switches the parent's selected child and refreshes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Ragnarok;
using Ragnarok.Utility;
using Ragnarok.Forms;
using WhaleLibrary.Model;


namespace WhaleLibrary.View
{
	public class KifuControl : UserControl
	{
		/// <summary>
		/// Taken from TheWhale.NodeTree at construction; the list view stores no rows itself and
		/// reads every item from this tree.
		/// </summary>
		private readonly MoveNodeTree tree;

		/// <summary>
		/// Rebuilt on every right-click; closed and set to null when the handle is destroyed.
		/// </summary>
		private ContextMenuStrip? moveSelectMenu;

		private IContainer? components = null;
		private ListView kifuListView;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;

		// リエントラントにならないようにするorカレントインデックスにしかなり得ないアイテムを使ってデッドロックにならないように注意
		private readonly ReentrancyLock kifuLock = new();



		public KifuControl()
		{
			this.InitializeComponent();
			// ダブルバッファリングをオン
			this.kifuListView.SetPropertyValue("DoubleBuffered", true);

			// イベントをつなげる
			this.tree = TheWhale.NodeTree!;
			// Removed again in Dispose, so the shared tree's event does not keep this control
			// reachable.
			if (this.tree != null) this.tree.NodeListChanged += this.kifuList_KifuListUpdated;
			this.kifuListView.RetrieveVirtualItem += this.KifuListView_RetrieveVirtualItem;
			this.kifuListView.SelectedIndexChanged += this.kifuListView_SelectedIndexChanged;
			this.kifuListView.MouseDown += this.kifuListView_MouseDown;

			// 途中分岐選択用のメニュー
			this.moveSelectMenu = new ContextMenuStrip()
			{
				AutoSize = true,
			};
			this.kifuListView.ContextMenuStrip = this.moveSelectMenu;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Fills the list once on load; later fills come from NodeListChanged.
			this.KifuListUpdated();
		}
		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (this.moveSelectMenu != null)
			{
				// ContextMenuStripは、ハンドルはある場合に、コントロールへの参照を保持したまま
				// 自分でクローズしないと破棄されないため、明示的に自分でクローズする
				this.moveSelectMenu.Close();
				this.moveSelectMenu = null;
			}
			base.OnHandleDestroyed(e);
		}
		private void kifuListView_SelectedIndexChanged(object? sender, EventArgs e)
		{
			// Lock is null on re-entry; SelectItem below changes SelectedIndices, which raises
			// this event again, and returning here stops that loop.
			using (var @lock = this.kifuLock.Lock())
			{
				if (@lock == null) return;

				if (TheWhale.MainViewModel.CanMakeMoveByGui)
				{
					// GUI側が主導の場合、選択された項目をカレント項目として採用する。
					var indices = this.kifuListView.SelectedIndices;
					if (indices.Count > 0)
					{
						// A stale selection past the end of the tree maps to the last node.
						var index = Math.Min(this.tree.NodeListCount - 1, indices[0]);
						this.tree.SetNodeListIndex(index);
					}
				}
				else
				{
					// それ以外の場合、カレント項目をビューに反映する。
					var index = this.tree.NodeListIndex;
					if (index < this.kifuListView.Items.Count) this.SelectItem(index);
				}
			}
		}
		private void kifuList_KifuListUpdated(object? sender, EventArgs e)
		{
			this.KifuListUpdated();
		}
		private void KifuListUpdated()
		{
			if (this.DesignMode) return;

			this.UIProcess(() =>
			{
				// BeginUpdate is paired with EndUpdate in finally, so redrawing resumes even if
				// SelectItem throws.
				try
				{
					this.kifuListView.BeginUpdate();

					// Must be set before SelectItem, which bounds-checks against VirtualListSize.
					this.kifuListView.VirtualListSize = tree.NodeListCount;
					this.SelectItem(tree.NodeListIndex);
				}
				finally
				{
					this.kifuListView.EndUpdate();
				}
			});
		}
		private void KifuListView_RetrieveVirtualItem(object? sender, RetrieveVirtualItemEventArgs e)
		{
			// Virtual mode needs an item for every request, so an out-of-range index shows node 0.
			var index = e.ItemIndex >= 0 && e.ItemIndex < this.tree.NodeListCount ?
				e.ItemIndex :
				0;
			var node = this.tree.GetNode(index);
			e.Item = this.CreateItem(node);
		}
		private ListViewItem CreateItem(MoveNode node)
		{
			// The cells follow the four columns in order. The first is "+" when the parent has
			// more than one child, meaning this row is a branch point. Then come the move number
			// and the move text, or 初期局面 for a node with no move. The last holds this move's time
			// and the running total, so a 75-second move shows 01:15 before the slash.
			return new ListViewItem(new string[]
			{
				(node.Parent?.Children?.Count ?? 0) > 1 ? "+" : "",
				node.MoveCount.ToString(CultureInfo.InvariantCulture),
				node.Move?.ToString() ?? "初期局面",
				$"{node.Duration:mm\\:ss}/{node.TotalDuration:hh\\:mm\\:ss}"
			})
			{
				Tag = node
			}.Apply(m => this.SetListItemColor(m, node));
		}
		private void SetListItemColor(ListViewItem item, MoveNode node)
		{
			// Main-line rows get IndianRed text; every row keeps the list's own background.
			if (node?.IsMain == true)
			{
				item.BackColor = this.kifuListView.BackColor;
				item.ForeColor = Color.IndianRed;
			}
			else
			{
				item.BackColor = this.kifuListView.BackColor;
				item.ForeColor = this.kifuListView.ForeColor;
			}
		}
		/// <summary>
		/// This method does not take kifuLock. Changing SelectedIndices here raises
		/// SelectedIndexChanged, and that handler runs its own logic unless the caller already
		/// holds the lock.
		/// </summary>
		private void SelectItem(int selected)
		{
			// カレント項目が変わったときに、フォーカスとセレクトの動きを制御する。
			if (selected < 0 || selected >= this.kifuListView.VirtualListSize)
			{
				// For an out-of-range request, keep focus on the selected row, or change nothing
				// if there is none.
				if (this.kifuListView.SelectedIndices.Count > 0) selected = this.kifuListView.SelectedIndices[0];
				else return;
			}

			var indices = this.kifuListView.SelectedIndices;
			indices.Clear();
			// Selection always follows the tree's current index, while focus and scrolling go to
			// the requested row.
			if (this.tree.NodeListIndex < this.kifuListView.Items.Count) indices.Add(this.tree.NodeListIndex);
			// Here selected is within 0..VirtualListSize-1, because the check above either ensures
			// it or returns.
			this.kifuListView.FocusedItem = this.kifuListView.Items[selected];
			this.kifuListView.EnsureVisible(selected);
		}
		private void kifuListView_MouseDown(object? sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				if (!TheWhale.MainViewModel.CanMakeMoveByGui)
				{
					return;
				}
				// Cleared before the early return below, so a right-click with no branches does
				// not show the previous node's choices.
				this.moveSelectMenu!.Items.Clear();
				var parent = this.tree.CurrNode.Parent;
				// The choices are the current node and its siblings, so a parent with one child
				// offers no alternative.
				if (parent == null || parent.Children.Count <= 1) return; //  子ノードがなければシカト
				// OrderByDescending is stable, so the main line comes first and other branches
				// keep their order; the captured Index is the original child position, so a click
				// picks the right child whatever the display order.
				parent.Children.SelectWithIndex((node, i) => new { Node = node, Index = i }).OrderByDescending(m => m.Node.IsMain).ForEach(child =>
				{
					var text = child.Node.Move.ToString() + (child.Node.IsMain ? "　[本譜]" : "");
					// Each item captures the parent and the child's original position, not its
					// place in the sorted menu.
					var item = new ToolStripMenuItem(text, null, (_, _) => this.MoveSelectMenu_OnClick(parent, child.Index));
					// Bold marks the branch the parent currently follows.
					if (child.Index == parent.SelectedChildIndex) item.Font = new Font(item.Font, FontStyle.Bold);
					this.moveSelectMenu!.Items.Add(item);
				});
			}
		}
		private void MoveSelectMenu_OnClick(MoveNode node, int index)
		{
			// Set before SetCurrNode, because SelectedChild reads this index.
			node.SelectedChildIndex = index;
			this.tree.SetCurrNode(node.SelectedChild);
			this.KifuListUpdated();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Unsubscribes only on explicit disposal, matching the subscription made in the
			// constructor.
			if (disposing && this.tree != null) this.tree.NodeListChanged -= this.kifuList_KifuListUpdated;
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.kifuListView = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// kifuListView
			// 
			this.kifuListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.kifuListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.kifuListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader4,
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3});
			this.kifuListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.kifuListView.FullRowSelect = true;
			this.kifuListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.kifuListView.HideSelection = false;
			this.kifuListView.Location = new System.Drawing.Point(0, 0);
			this.kifuListView.Margin = new System.Windows.Forms.Padding(0);
			this.kifuListView.MultiSelect = false;
			this.kifuListView.Name = "kifuListView";
			this.kifuListView.ShowGroups = false;
			this.kifuListView.Size = new System.Drawing.Size(253, 317);
			this.kifuListView.TabIndex = 0;
			this.kifuListView.UseCompatibleStateImageBehavior = false;
			this.kifuListView.View = System.Windows.Forms.View.Details;
			this.kifuListView.VirtualMode = true;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "+";
			this.columnHeader4.Width = 30;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "手数";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "指し手";
			this.columnHeader2.Width = 140;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "思考時間";
			this.columnHeader3.Width = 170;
			// 
			// KifuControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.kifuListView);
			this.Name = "KifuControl";
			this.Size = new System.Drawing.Size(253, 317);
			this.ResumeLayout(false);
		}
	}
}
