/*
 * Shows the USI log lines from the shared DebugViewModel as a list. It subscribes to the model's
 * change event in the constructor and unsubscribes in Dispose, and each change is applied on the
 * UI thread through UIProcess.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ragnarok.Forms;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary.View
{
	/// <summary>
	/// USIの通信内容(<see cref="TheWhale.DebugViewModel"/>の行)を表示します。
	/// </summary>
	public class DebugControl : UserControl
	{
		private readonly DebugViewModel model;

		private IContainer? components = null;
		private ListBox lineListBox;

		public DebugControl()
		{
			this.InitializeComponent();
			this.model = TheWhale.DebugViewModel;
			this.model.DebugTextChanged += Model_DebugTextChanged;
		}

		/// <summary>
		/// 追加された行を末尾に足して最後の行を見せます。行数はモデルと同じく、上限を超えたら古い行から削ります。
		/// </summary>
		private void Model_DebugTextChanged(object? sender, DebugTextEventArgs e)
		{
			this.UIProcess(() =>
			{
				// A clear returns before BeginUpdate, so no update pair is left open.
				if (e.IsCleared)
				{
					this.lineListBox.Items.Clear();
					return;
				}

				this.lineListBox.BeginUpdate();
				// Trimming happens before the new lines are added: once the count is over the
				// model's maximum, ShrinkLineCount lines are dropped from the top.
				if (this.lineListBox.Items.Count > this.model.MaximumLineCount)
				{
					for (var i = 0; i < this.model.ShrinkLineCount; i++)
						this.lineListBox.Items.RemoveAt(0);
				}
				// New lines are appended in one call. The horizontal extent set next only grows,
				// being the maximum of its old value and the new lines' measured widths.
				this.lineListBox.Items.AddRange(e.AddedLines!.ToArray());
				// 自前で描くリストは行の幅を測らないので、横スクロールの幅は追加された行だけで広げます。
				this.lineListBox.HorizontalExtent = e.AddedLines!
					.Select(x => TextRenderer.MeasureText(x, this.lineListBox.Font).Width)
					.Append(this.lineListBox.HorizontalExtent).Max();
				// Scrolls so the newest line is visible.
				this.lineListBox.TopIndex = this.lineListBox.Items.Count - 1;
				this.lineListBox.EndUpdate();
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.model.DebugTextChanged -= Model_DebugTextChanged;
				this.components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lineListBox = new ListBox();
			this.SuspendLayout();
			//
			// lineListBox
			//
			this.lineListBox.BorderStyle = BorderStyle.None;
			// 通常の描画では行が増えるたびに全行の幅を測り直し、USIの行が多いとUIが止まるため自前で描きます。
			this.lineListBox.DrawMode = DrawMode.OwnerDrawFixed;
			this.lineListBox.DrawItem += (_, e) =>
			{
				e.DrawBackground();
				if (e.Index >= 0)
					TextRenderer.DrawText(e.Graphics, (string)this.lineListBox.Items[e.Index], e.Font, e.Bounds.Location, e.ForeColor, TextFormatFlags.NoPrefix);
			};
			this.lineListBox.Dock = DockStyle.Fill;
			this.lineListBox.HorizontalScrollbar = true;
			this.lineListBox.IntegralHeight = false;
			this.lineListBox.Location = new Point(0, 0);
			this.lineListBox.Name = "lineListBox";
			this.lineListBox.Size = new Size(720, 261);
			this.lineListBox.TabIndex = 0;
			//
			// DebugControl
			//
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.lineListBox);
			this.Name = "DebugControl";
			this.Size = new Size(720, 261);
			this.ResumeLayout(false);
		}
	}
}
