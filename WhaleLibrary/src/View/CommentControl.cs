/*
 * Shows the current node's analysis lines and comments from the shared move tree in a read-only,
 * multiline text box. The constructor subscribes to the tree's CurrNode changes and fills the box
 * once. Every later change rebuilds the whole text through UIProcess, and Dispose removes the
 * subscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Ragnarok.Forms;
using WhaleLibrary.Core;
using WhaleLibrary.Model;

namespace WhaleLibrary.View
{
	/// <summary>
	/// 現在の局面の読み筋とコメントを表示します。
	/// </summary>
	public class CommentControl : UserControl
	{
		private readonly MoveNodeTree tree;

		private IContainer? components = null;
		private TextBox commentTextBox;

		public CommentControl()
		{
			this.InitializeComponent();
			tree = TheWhale.NodeTree;
			tree.AddPropertyChangedHandler("CurrNode", tree_CurrNodeUpdated);

			CurrNodeUpdated();
		}

		private void tree_CurrNodeUpdated(object sender, PropertyChangedEventArgs e)
		{
			CurrNodeUpdated();
		}

		private void CurrNodeUpdated()
		{
			this.UIProcess(() =>
			{
				MoveNode currNode = tree.CurrNode;
				if (currNode == null)
				{
					return;
				}
				var comments = currNode.PVInfoList.Where(c => c != null).Select(c => PVListToComment(c));
				// The extra NewLine element makes Join leave an empty line between the analysis
				// block and the comments. For example, lines a and b give a, b, then a blank line.
				// With no analysis lines, nothing comes before the comments.
				if (comments.Any())
					comments = comments.Concat(new[]{Environment.NewLine});

				this.commentTextBox.Text = string.Join(Environment.NewLine, comments)
					+ string.Join(Environment.NewLine, currNode.CommentList);
			});
		}

		private string PVListToComment(PVInfo pv)
		{
			var moveText = string.Join("", pv.MoveList.Select(c => c.ToString()));
			return string.Format("* {0} {1}", pv.Value, moveText);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				tree.RemovePropertyChangedHandler("CurrNode", tree_CurrNodeUpdated);
				this.components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.commentTextBox = new TextBox();
			this.SuspendLayout();
			//
			// commentTextBox
			//
			this.commentTextBox.Dock = DockStyle.Fill;
			this.commentTextBox.Location = new Point(0, 0);
			this.commentTextBox.Margin = new Padding(0);
			this.commentTextBox.Multiline = true;
			this.commentTextBox.Name = "commentTextBox";
			this.commentTextBox.ReadOnly = true;
			this.commentTextBox.ScrollBars = ScrollBars.Both;
			this.commentTextBox.Size = new Size(0xfd, 0x36);
			this.commentTextBox.TabIndex = 8;
			//
			// CommentControl
			//
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.commentTextBox);
			this.Name = "CommentControl";
			this.Size = new Size(253, 54);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
