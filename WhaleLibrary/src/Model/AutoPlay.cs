/*
 * Plays a series of shogi steps on the shared node tree, one step per DoMove call, either applying
 * a given move list or repeatedly undoing or redoing. The factories validate and clone the board,
 * then set the effect options. MakeUpdateEnumerator runs the phases in order: fade, a starting
 * wait, the moves, an ending wait, then a fade back. When the play is not important, moves change
 * only the view board. In that case OnStarted and OnStopped swap the view board and the arrow
 * lists, keeping the user's move arrows and restoring them at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;

using Ragnarok;
using Ragnarok.ObjectModel;

using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.Usi;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary.Model
{
	/// <summary>
	/// NodeTreeの自動手順再生を行います。
	/// </summary>
	public sealed class AutoPlay : AutoPlayBase, IUsiPriority
	{
		//================================================================================
		//●静的メソッド

		public static AutoPlay CreateForUndo(Board board, int maxMoveCount = -1)
		{
			// A maxMoveCount below zero means no limit, so the default -1 keeps undoing until
			// CanUndo turns false.
			if (board == null) { throw new ArgumentNullException("board"); }
			if (!board.Validate()) { throw new ArgumentException("局面の状態が正しくありません。", "board"); }

			var autoPlay = new AutoPlay(board.Clone(true), true, AutoPlayType.Undo, maxMoveCount);
			SetupForUndoRedo(autoPlay);
			return autoPlay;
		}

		public static AutoPlay CreateForRedo(Board board, int maxMoveCount = -1)
		{
			if (board == null) { throw new ArgumentNullException("board"); }
			if (!board.Validate()) { throw new ArgumentException("局面の状態が正しくありません。", "board"); }

			var autoPlay = new AutoPlay(board.Clone(true), true, AutoPlayType.Redo, maxMoveCount);
			SetupForUndoRedo(autoPlay);
			return autoPlay;
		}

		public static AutoPlay CreateForMoves(Board board, IEnumerable<Move> moves)
		{
			if (board == null) { throw new ArgumentNullException("board"); }
			if (!board.Validate()) { throw new ArgumentException("局面の状態が正しくありません。", "board"); }

			// isImportant is true here, so the moves are recorded through nodeTree.DoMove, and
			// MaxMoveCount becomes the list length in the constructor.
			var autoPlay = new AutoPlay(board.Clone(false), true, moves);
			SetupForUndoRedo(autoPlay);
			return autoPlay;
		}

		/// <summary>
		/// Shared by the three important-play factories: the interval is reset, effects and season
		/// changes are off, and there is no wait after the last move.
		/// </summary>
		private static void SetupForUndoRedo(AutoPlay autoPlay)
		{
			autoPlay.EffectManager = TheWhale.EffectManager;
			autoPlay.IsResetInterval = true;
			autoPlay.IsChangeBackgroundSeason = false;
			autoPlay.UseEffect = false;
			autoPlay.IsWaitForLastMove = false;
		}

		public static AutoPlay CreateForFantasy(Board board, IEnumerable<Move> moveList)
		{
			if (board == null) { throw new ArgumentNullException("board"); }
			if (!board.Validate()) { throw new ArgumentException("局面の状態が正しくありません。", "board"); }
			if (moveList == null) { throw new ArgumentNullException("moveList"); }

			// isImportant false makes this an imagined line: moves touch only the view board, an
			// arrow marks the next move, and effects stay on.
			return new AutoPlay(board.Clone(true), false, moveList)
			{
				EffectManager = TheWhale.EffectManager,
				IsResetInterval = true,
				UseEffect = true,
				IsChangeBackgroundSeason = false,
				IsWaitForLastMove = true,
			};
		}

		//================================================================================
		//●プロパティ
		public Board Board { get; private set; }

		public AutoPlayType AutoPlayType { get; private set; }

		/// <summary>
		/// 最大手数を取得または設定します。0未満なら無視されます。
		/// </summary>
		public Int32 MaxMoveCount { get; set; }

		public EffectManager EffectManager { get; set; }

		public DateTime Timestamp { get; set; }

		public Score Score { get; set; }

		public Int64 Nodes { get; set; }

		public Int32 Priority { get; set; }

		public bool IsResetInterval { get; set; }

		public bool IsChangeBackgroundSeason { get; set; }

		//--------------------------------------------------------------------------------
		//●(非静的メソッド)
		public AutoPlay(Board board, bool isImportant, IEnumerable<Move> moveList) : base(isImportant)
		{
			// Each call of the factory builds a fresh iterator, so the phase sequence starts again
			// from the fade.
			UpdateEnumeratorFactory = delegate ()
			{
				return MakeUpdateEnumerator();
			};
			this.Board = board;
			this.Timestamp = DateTime.Now;
			this.AutoPlayType = AutoPlayType.Normal;
			// The whole list plays by default unless a caller such as AutoPlayPicker overwrites
			// MaxMoveCount.
			this.MaxMoveCount = moveList.Count();

			this.moveList = new List<Move>(moveList);
		}

		public AutoPlay(Board board, bool isImportant, AutoPlayType autoPlayType, int maxMoveCount = -1) : base(isImportant)
		{
			// Undo and Redo act on the real tree, so only important plays may use them.
			if (!isImportant) { throw new WhaleLibraryException("妄想変化でUndo/Redoは使うことができません＞＜"); }

			UpdateEnumeratorFactory = delegate ()
			{
				return MakeUpdateEnumerator();
			};
			this.Board = board;
			this.Timestamp = DateTime.Now;
			this.AutoPlayType = autoPlayType;
			this.MaxMoveCount = maxMoveCount;
		}

		/// <summary>
		/// Holds the user's arrows while an imagined line replaces them on screen; restored in
		/// OnStopped.
		/// </summary>
		private IReadOnlyList<MoveArrowInfo> moveArrowList = null;
		/// <summary>
		/// Stays null for Undo and Redo; only the Normal case and Validate read it.
		/// </summary>
		private List<Move> moveList = null;
		/// <summary>
		/// Steps taken so far; it is reset to zero in OnStopped, so the same instance can run
		/// again.
		/// </summary>
		private int moveIndex = 0;

		protected override bool DoMove()
		{
			var nodeTree = TheWhale.NodeTree;

			bool result = true;
			// isWithinLimit is true when the step may proceed: either no cap
			// (negative MaxMoveCount) or fewer than MaxMoveCount steps taken so far.
			bool isWithinLimit = (MaxMoveCount < 0 || moveIndex < MaxMoveCount);

			switch (AutoPlayType)
			{
			case AutoPlayType.Normal:
				// With 3 moves, calls one to three play indexes 0 to 2; the fourth call sees index
				// 3, gets null and ends with false.
				var move = (moveIndex < moveList.Count) ? moveList[moveIndex++] : null;	//moveListの最後までいったらMoveはnull
				if (move != null && isWithinLimit)
				{
					if (this.IsImportant)
					{
						nodeTree.DoMove(move);
					}
					else
					{
						// moveIndex was already advanced, so the arrow points at the move after
						// the one just shown.
						nodeTree.DoMoveView(move);
						SetMoveArrow(moveIndex);
					}
				}
				else
				{
					result = false;
					// The arrow is cleared once the list or the limit runs out.
					ShogiElement.AutoPlayArrowList = null;
				}
				break;
			case AutoPlayType.Undo:
				if (nodeTree.CanUndo && isWithinLimit)
				{
					// Undo and Redo have no move list; moveIndex only counts steps so isWithinLimit
					// can stop at MaxMoveCount.
					++moveIndex;
					nodeTree.Undo();
				}
				else
				{
					result = false;
				}
				break;
			case AutoPlayType.Redo:
				if (nodeTree.CanRedo && isWithinLimit)
				{
					++moveIndex;
					nodeTree.Redo();
				}
				else
				{
					result = false;
				}
				break;
			default:
				result = false;
				break;
			}
			// false means no step was taken: no move left, limit reached, empty history or an
			// unknown type.
			return result;
		}

		private void SetMoveArrow(int moveIndex)
		{
			// Arrows are shown only for moves that will be played: with MaxMoveCount 2 and 5
			// moves, count is 2, so index 2 gets no arrow.
			int count = (MaxMoveCount >= 0) ? Math.Min(MaxMoveCount, moveList.Count) : moveList.Count;
			if (moveIndex < count)
			{
				var move = moveList[moveIndex];
				ShogiElement.AutoPlayArrowList = new List<MoveArrowInfo>
				{
					new MoveArrowInfo(move, Color.FromArgb(150, 200, 40, 20)),
				};
			}
			else
			{
				ShogiElement.AutoPlayArrowList = null;
			}
		}

		private IEnumerable<bool> MakeUpdateEnumerator()
		{
			foreach (var x in EffectFadeExecutor(false))
			{
				yield return x;
			}

			foreach (var x in WaitExecutor(this.BeginningInterval))
			{
				yield return x;
			}

			foreach (var x in this.DoMoveExecutor())
			{
				// After each step, the effect manager gets the board's move count, but only when
				// season changes are on.
				if (this.IsChangeBackgroundSeason)
				{
					if (this.EffectManager != null)
					{
						this.EffectManager.ChangeMoveCount(this.Board.MoveCount);
					}
				}
				yield return x;
			}

			foreach (var x in WaitExecutor(this.EndingInterval))
			{
				yield return x;
			}

			foreach (var x in EffectFadeExecutor(true))
			{
				yield return x;
			}
		}

		protected override void OnStarted()
		{
			base.OnStarted();

			if (!IsImportant)
			{
				// Saves the user's arrows before the imagined line takes over the display.
				this.moveArrowList = ShogiElement.MoveArrowList;

				// The view starts from this play's own position, not from the tree's current
				// board.
				TheWhale.NodeTree.ViewBoard = this.Board.Clone(false);

				// Shows the arrow for the first move before any step runs.
				SetMoveArrow(0);
			}

			if (this.EffectManager != null)
			{
				// The auto-playing flag is set only for imagined play, and the effect move count
				// restarts from zero.
				this.EffectManager.IsAutoPlaying = !this.IsImportant;
				this.EffectManager.EffectMoveCount = 0;
			}

			// The play's score is shown while it runs and cleared in OnStopped.
			TheWhale.MainViewModel.VariationScore1 = this.Score;
		}

		protected override void OnStopped()
		{
			base.OnStopped();

			if (!IsImportant)
			{
				var arrowList = ShogiElement.MoveArrowList;
				// A non-empty arrow list at stop replaces the one saved at start, so arrows set
				// during the play are kept.
				if (arrowList?.Any() == true)
				{
					this.moveArrowList = ShogiElement.MoveArrowList;
				}

				// Returns the view to the real board, dropping the imagined position and its arrow.
				TheWhale.NodeTree.ViewBoard = TheWhale.NodeTree.Board.Clone(true);
				ShogiElement.AutoPlayArrowList = null;
				ShogiElement.MoveArrowList = this.moveArrowList;
			}

			if (this.EffectManager != null)
			{
				this.EffectManager.IsAutoPlaying = false;
				this.EffectManager.EffectMoveCount = 0;
			}

			this.moveIndex = 0;

			TheWhale.MainViewModel.VariationScore1 = null;
		}

		public bool Validate()
		{
			// A play is valid only with a valid board, and in Normal mode a move list that can be
			// played from that board.
			if (this.Board == null) { return false; }
			if (!this.Board.Validate()) { return false; }

			// CanMoveList is checked against a copy of Board.
			var board = this.Board.Clone(false);

			if (this.AutoPlayType == AutoPlayType.Normal)
			{
				if (this.moveList == null) { return false; }
				if (!board.CanMoveList(this.moveList)) { return false; }
			}

			return true;
		}
	}
}
