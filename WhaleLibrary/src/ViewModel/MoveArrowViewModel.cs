/*
 * Turns a sequence of moves into coloured arrows tied to one move node and decides whether they
 * may be shown. SetMoveArrow ranks the moves by their order and colours each one through
 * GetArrowColor. It then stores the move node, and Clear empties both again. Visibility needs both
 * a flag set from outside and a setting in SettingsBase, which is registered as a depend model so
 * that a change to the setting is announced here.
 */
using Ragnarok;
using Ragnarok.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using WhaleLibrary.Core;
using WhaleLibrary.Model;

namespace WhaleLibrary.ViewModel
{
	/// <summary>
	/// Pairs one move with the ARGB colour it is drawn in, alpha included.
	/// </summary>
	public sealed class MoveArrowInfo
	{
		public MoveArrowInfo(Move move, System.Drawing.Color color)
		{
			this.Move = move;
			this.Color = color;
		}

		public Move Move { get; set; }
		public System.Drawing.Color Color { get; set; }
	}

	/// <summary>
	/// 指し手矢印表示用モデルです。
	/// </summary>
	public sealed class MoveArrowViewModel : NotifyObject
	{
		private readonly SettingsBase settings;

		public MoveArrowViewModel(SettingsBase settings)
		{
			this.settings = settings;
			this.MoveArrowList = new List<MoveArrowInfo>();

			// 依存モデルの設定
			this.AddDependModel(settings);
		}

		/// <summary>
		/// Null moves or a null node throw before anything changes. The zero-based position from
		/// SelectWithIndex is the rank passed on as the priority, so the first move gets rank 0 and
		/// the strongest colour.
		/// </summary>
		public void SetMoveArrow(MoveArrowType type, IEnumerable<Move> moves, MoveNode targetNode)
		{
			if (moves == null) {
				throw new ArgumentNullException("moves");
			}
			if (targetNode == null) {
				throw new ArgumentNullException("targetNode");
			}

			// 指し手矢印用情報リストの生成
			this.MoveArrowList = moves.SelectWithIndex((e, i) => new MoveArrowInfo(e, GetArrowColor(type, e, i))).ToList();
			this.TargetNode = targetNode;
		}

		public void Clear()
		{
			// After Clear the list is empty but never null, as it is after construction, so
			// readers can enumerate it without a null check.
			this.MoveArrowList = new List<MoveArrowInfo>();
			this.TargetNode = null;
		}

		/// <summary>
		/// 指し手矢印表示の表示可否判定基盤値を取得または設定します。
		/// </summary>
		public bool CanArrowVisibleMode
		{
			get { return this.GetValue<bool>(); }
			set { this.SetValue(value); }
		}

		/// <summary>
		/// 指し手矢印表示を使用するかどうかを取得または設定します。
		/// </summary>
		[DependOn(typeof(SettingsBase), nameof(SettingsBase.AS_UseArrowVisible))]
		public bool UseArrowVisible
		{
			get { return this.settings.AS_UseArrowVisible; }
			set { this.settings.AS_UseArrowVisible = value; }
		}

		/// <summary>
		/// 指し手矢印が表示可能かどうかを取得します。
		/// </summary>
		[DependOn(nameof(CanArrowVisibleMode))]
		[DependOn(nameof(UseArrowVisible))]
		public bool IsArrowVisible
		{
			// Arrows show only when the externally set mode flag and the stored setting are both
			// true.
			get { return this.CanArrowVisibleMode && this.UseArrowVisible; }
		}

		/// <summary>
		/// ターゲットノードを取得します。
		/// </summary>
		public MoveNode TargetNode
		{
			get { return this.GetValue<MoveNode>(); }
			private set { this.SetValue(value); }
		}

		/// <summary>
		/// 矢印表示リストを取得します。
		/// </summary>
		public List<MoveArrowInfo> MoveArrowList
		{
			get { return this.GetValue<List<MoveArrowInfo>>(); }
			private set { this.SetValue(value); }
		}

		private static System.Drawing.Color GetArrowColor(MoveArrowType type, Move move, int priority)
		{
			var baseColor = GetBaseArrowColor(type, move, priority);
			// The base colour comes from the type and rank, and the alpha fades with rank.
			return System.Drawing.Color.FromArgb(GetArrowAlpha(priority), baseColor);
		}

		private static System.Drawing.Color GetBaseArrowColor(MoveArrowType type, Move move, int priority)
		{
			// For analysis arrows, rank 0 is red and rank 1 is blue.
			var colors = new[] {
				System.Drawing.Color.FromArgb(200, 40, 20),
				System.Drawing.Color.FromArgb(20, 20, 202),
				System.Drawing.Color.Green,
				System.Drawing.Color.Orange,
				System.Drawing.Color.Yellow,
			};
			switch (type) {
				case MoveArrowType.Analysis:
					// Ranks beyond the fifth reuse the last colour.
					return colors[Math.Min(priority, colors.Length - 1)];

				case MoveArrowType.Game:
					if (move.Colour != Colour.Black) {
						return System.Drawing.Color.FromArgb(20, 20, 202);	// 後手は青
					}
					else {
						return System.Drawing.Color.FromArgb(200, 20, 20);	// 先手は赤
					}
			}
			// Unknown arrow types are drawn fully transparent.
			return System.Drawing.Color.Transparent;
		}

		private static int GetArrowAlpha(int priority)
		{
			// Alpha goes linearly from 140 at rank 0 to 30 at rank 3 and after, for example rank 1
			// gives about 103.
			double index01 = Ragnarok.MathEx.MathUtil.Between(0, 1, (1.0 / 3.0) * priority);
			// Rank 2 gives index 2/3, so 140 - 110 * 2/3 is about 66.7, which the int cast
			// truncates to 66.
			return (int)Ragnarok.MathEx.MathUtil.InterpLiner(140, 30, index01);
		}
	}
}
