/*
 * Plots the stored evaluation along the main line of the shared move tree. Tree change and info
 * events call UpdateValues, which takes a snapshot of points under the tree lock and then asks for
 * a repaint. OnPaint only reads that snapshot, mapping move counts across the width and clamped
 * values down the height.
 */
using Ragnarok.Forms;
using Ragnarok.MathEx;
using WhaleLibrary.Model;

namespace WhaleLibrary.View
{
	/// <summary>
	/// 棋譜の本譜の各局面に保存された評価値をグラフにし、現在の手数に印をつけます。
	/// </summary>
	public class GraphControl : UserControl
	{
		/// <summary>
		/// グラフの縦軸の上下端の評価値です。これを超える値(詰みなど)は端に描きます。
		/// </summary>
		private const int MaxValue = 2000;

		private readonly MoveNodeTree tree;
		/// <summary>
		/// 評価値のある本譜の局面の(手数, 先手から見た評価値)です。
		/// </summary>
		private List<Point> values = new List<Point>();
		private int lastMoveCount;
		private int currMoveCount;

		public GraphControl()
		{
			this.DoubleBuffered = true;
			this.ResizeRedraw = true;

			this.tree = TheWhale.NodeTree;
			// With no tree, no events are hooked and the point list stays empty.
			if (this.tree != null)
			{
				// 現局面の移動でもNodeListChangedが発行されます。
				this.tree.NodeListChanged += (_, __) => this.UpdateValues();
				this.tree.InfoUpdated += (_, __) => this.UpdateValues();
				this.UpdateValues();
			}
		}

		/// <summary>
		/// 目盛りの文字とグラフ領域との間隔を取得または設定します。
		/// </summary>
		public PointF TextPadding { get; set; } = new PointF(4, 2);

		private void UpdateValues()
		{
			using (this.tree.LazyLock())
			{
				// Nodes without a scored PV are skipped, so the drawn line joins the neighbouring
				// scored moves across the gap.
				var nodes = this.tree.VisitMainNodes().ToList();
				// 最善の読み筋(先頭)の評価値を使います。
				this.values = nodes
					.Select(n => (n.MoveCount, Info: n.PVInfoList.FirstOrDefault(pv => pv?.Score != null)))
					.Where(t => t.Info != null)
					.Select(t => new Point(t.MoveCount, t.Info!.Value))
					.ToList();
				// Relies on the main line having at least one node.
				this.lastMoveCount = nodes.Last().MoveCount;
				this.currMoveCount = this.tree.CurrNode?.MoveCount ?? 0;
			}
			this.UIProcess(this.Invalidate);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var g = e.Graphics;
			var labelSize = g.MeasureString("-" + MaxValue, this.Font);
			// 目盛りの文字が上下端の線の高さに収まるよう、上下を同じだけ空けます。
			var margin = this.TextPadding.Y + labelSize.Height / 2;
			var area = RectangleF.FromLTRB(
				labelSize.Width + this.TextPadding.X * 2, margin,
				this.ClientSize.Width - this.TextPadding.X, this.ClientSize.Height - margin);
			// Nothing is drawn when the control is too small to leave a plot area.
			if (area.Width <= 0 || area.Height <= 0) return;

			// 短い棋譜でも今の手数に印がつくよう、横軸は今の手数まで含めます。
			var span = Math.Max(1, Math.Max(this.lastMoveCount, this.currMoveCount));
			// The span is at least 1, so this division never divides by zero. For example, a
			// 40-move game viewed at move 50 gives a span of 50.
			float X(int moveCount) => area.Left + area.Width * moveCount / span;
			// Values are clamped to ±2000 and mapped from top to bottom. With Top 10 and Height
			// 200, value 1000 gives 10 + 200 × 1000 / 4000 = 60, and 0 lands at 110, the middle.
			float Y(int value) => area.Top + area.Height * (MaxValue - MathUtil.Between(-MaxValue, MaxValue, value)) / (2 * MaxValue);

			using (var gridPen = new Pen(Color.Gray))
			using (var textBrush = new SolidBrush(this.ForeColor))
			{
				foreach (var value in new[] { MaxValue, 0, -MaxValue })
				{
					g.DrawLine(gridPen, area.Left, Y(value), area.Right, Y(value));
					var text = value.ToString();
					var size = g.MeasureString(text, this.Font);
					// Labels are right-aligned just left of the plot area and centred on their
					// grid line.
					g.DrawString(text, this.Font, textBrush, area.Left - this.TextPadding.X - size.Width, Y(value) - size.Height / 2);
				}
			}

			using (var currPen = new Pen(Color.Red, 2))
			{
				g.DrawLine(currPen, X(this.currMoveCount), area.Top, X(this.currMoveCount), area.Bottom);
			}

			using (var valuePen = new Pen(Color.Blue, 2))
			{
				var points = this.values.Select(p => new PointF(X(p.X), Y(p.Y))).ToArray();
				// DrawLines needs at least two points.
				if (points.Length >= 2) g.DrawLines(valuePen, points);
				// 一つだけのときも点として見えるようにします。
				foreach (var p in points) g.FillRectangle(Brushes.Blue, p.X - 2, p.Y - 2, 4, 4);
			}
		}
	}
}
