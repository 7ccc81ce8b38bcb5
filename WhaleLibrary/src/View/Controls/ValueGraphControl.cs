/*
 * Draws a horizontal bar whose black left part and white right part meet at a point shifted from
 * the centre by Value, with a filled triangle at the left, an outlined triangle at the right and a
 * red centre tick. The three child panels only give layout rectangles; OnPaint reads their Bounds
 * and paints on the control itself. Setting Value to a new number triggers an immediate repaint on
 * the UI thread.
 */
namespace WhaleLibrary.View.Controls
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using Ragnarok.MathEx;

	public class ValueGraphControl : UserControl
	{
		int value;
		System.ComponentModel.IContainer? components;
		Panel whiteSignPanel;
		Panel blackSignPanel;
		Panel valueGraphPanel;

		public ValueGraphControl()
		{
			this.InitializeComponent();
			this.ResizeRedraw = true;
			// The control starts at 1000, so the split sits right of centre before any value is
			// assigned.
			this.value = 1_000;
		}

		public int Value
		{
			get
			{
				return this.value;
			}
			set
			{
				// Assigning the same number does not repaint.
				if (this.value != value)
				{
					this.value = value;
					this.OnValueChanged();
				}
			}
		}

		void OnValueChanged()
		{
			if (this.InvokeRequired == true)
			{
				// Value may be set from a worker thread; painting is re-posted to the UI thread.
				this.BeginInvoke(new System.Action(this.OnValueChanged));
				return;
			}

			this.Invalidate();
			// Update repaints now instead of waiting for idle.
			this.Update();
		}

		/// <summary>
		/// Apex is top-centre inset by twice the margin, and the base corners are inset by the
		/// margin. With the 20x20 panel at (4,6) and margin 2, this gives (14,10), (6,24) and
		/// (22,24).
		/// </summary>
		PointF[] GetTrianglePositions(RectangleF r, float margin)
		{
			return new PointF[]
			{
				new PointF((r.Left + r.Right) / 2, r.Top + (2 * margin)),
				new PointF(r.Left + margin, r.Bottom - margin),
				new PointF(r.Right - margin, r.Bottom - margin),
			};
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var g = e.Graphics;

			// 正負のマーク描画
			using (var p = new Pen(Brushes.Black, 1.0F))
			{
				float margin = 2.0F;

				var r1 = this.blackSignPanel.Bounds;
				g.FillPolygon(Brushes.Black, this.GetTrianglePositions(r1, margin));

				var r2 = this.whiteSignPanel.Bounds;
				g.DrawPolygon(p, this.GetTrianglePositions(r2, margin));
			}

			using (var p = new Pen(Brushes.Black, 1.0F))
			{
				var r = this.valueGraphPanel.Bounds;
				int cx = (r.Left + r.Right) / 2;
				float bw = r.Width / 2.0F; // 片方の幅
				// Clamping keeps the boundary inside the bar. With the 399-pixel-wide panel, bw is
				// 199.5, so a value of 1000 puts the split 99.75 px right of centre.
				int clampedValue = MathUtil.Between(-2_000, 2_000, this.value);
				// Negative values move the split left, and ±2000 or beyond gives an all-white or
				// all-black bar.
				float diff = (bw * clampedValue / 2_000.0F);

				var r1 = RectangleF.FromLTRB(r.Left, r.Top, cx + diff, r.Bottom);
				g.FillRectangle(Brushes.Black, r1);

				var r2 = RectangleF.FromLTRB(cx + diff, r.Top, r.Right, r.Bottom);
				g.FillRectangle(Brushes.White, r2);

				// 外枠
				g.DrawRectangle(p, r);

				// 中心位置
				var r3 = RectangleF.FromLTRB(cx, r.Top, cx, r.Bottom);
				// The centre rectangle has zero width; inflating makes it 2 px wide and 4 px
				// taller on each side.
				r3.Inflate(1, 4);
				g.FillRectangle(Brushes.Red, r3);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.whiteSignPanel = new Panel();
			this.blackSignPanel = new Panel();
			this.valueGraphPanel = new Panel();
			this.SuspendLayout();
			// 
			// whiteSignPanel
			// 
			this.whiteSignPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.whiteSignPanel.BackColor = Color.Transparent;
			this.whiteSignPanel.Location = new Point(431, 6);
			this.whiteSignPanel.Margin = new Padding(4, 6, 4, 6);
			this.whiteSignPanel.Name = "whiteSignPanel";
			this.whiteSignPanel.Size = new Size(20, 20);
			this.whiteSignPanel.TabIndex = 30;
			// 
			// blackSignPanel
			// 
			this.blackSignPanel.BackColor = Color.Transparent;
			this.blackSignPanel.Location = new Point(4, 6);
			this.blackSignPanel.Margin = new Padding(4, 6, 4, 6);
			this.blackSignPanel.Name = "blackSignPanel";
			this.blackSignPanel.Size = new Size(20, 20);
			this.blackSignPanel.TabIndex = 29;
			// 
			// valueGraphPanel
			// 
			this.valueGraphPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.valueGraphPanel.BackColor = Color.Transparent;
			this.valueGraphPanel.Location = new Point(28, 6);
			this.valueGraphPanel.Margin = new Padding(0, 6, 0, 6);
			this.valueGraphPanel.Name = "valueGraphPanel";
			this.valueGraphPanel.Size = new Size(399, 20);
			this.valueGraphPanel.TabIndex = 28;
			// 
			// ValueGraphControl
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.whiteSignPanel);
			this.Controls.Add(this.blackSignPanel);
			this.Controls.Add(this.valueGraphPanel);
			this.Margin = new Padding(0);
			this.Name = "ValueGraphControl";
			this.Size = new Size(455, 32);
			this.ResumeLayout(false);
		}
	}
}
