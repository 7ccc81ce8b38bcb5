/*
 * Draws the board shown by a MoveNodeTree and lets the mouse either play moves or edit the start
 * position. OnMouseDown picks a piece into MovingPiece, and Render draws it following the last
 * mouse point. OnMouseUp drops it: in Play mode as a legal move passed to the tree, in Edit mode
 * as an altered copy of the board set as the tree's root. Every area is laid out in 640x360 design
 * units through Layout, and the same rectangles serve drawing and hit testing, so changing one
 * changes both. Tree changes and drags are also reported to the EffectManager.
 */
using Ragnarok.Extra.Effect;
using Ragnarok.Forms;
using Ragnarok.OpenGL;
using WhaleLibrary.Core;
using WhaleLibrary.Effect;
using WhaleLibrary.Model;
using WhaleLibrary.ViewModel;

namespace WhaleLibrary.View.OpenGL;

/// <summary>
/// 棋譜木の局面を描き、マウスで指し手や局面の編集を受け付ける将棋盤の要素です。
/// </summary>
/// <remarks>
/// 配置は640x360の論理画面でのもので、<see cref="GLElement.Coord"/>と<see cref="GLElement.BaseScale"/>に合わせて写します。
/// 手前(<see cref="ViewSide"/>)の駒台は右下、向こうの駒台は左上、編集中の駒箱は左に置きます。
/// 駒画像は横8×縦4に駒を並べたもので、横は歩・香・桂・銀・金・角・飛・玉、
/// 縦は手前向きの駒、その成駒、向こう向きの駒、その成駒の順です。
/// </remarks>
public class GLShogiElement : GLElement
{
	/// <summary>
	/// Design units used by Layout; all the rectangle numbers below are in these units.
	/// </summary>
	private const double DesignWidth = 640;
	private const double DesignHeight = 360;
	/// <summary>
	/// Piece box cells start with the king, followed by the hand kinds, so box cell i holds
	/// BoxKinds[i].
	/// </summary>
	private static readonly Piece[] BoxKinds = new[] { Piece.King }.Concat(PieceUtil.HandKinds).ToArray();
	private static readonly Color LastMoveColor = Color.FromArgb(90, 255, 160, 0);
	private static readonly Color MovableColor = Color.FromArgb(70, 0, 150, 255);

	private readonly MoveNodeTree tree;
	private readonly List<EffectObject> effects = new();
	private EffectManager? effectManager;
	/// <summary>
	/// Destination squares for the piece picked in Play mode. They are set on pick and drawn only
	/// while a piece is held.
	/// </summary>
	private List<Square> movableSquares = new();
	/// <summary>
	/// Last mouse position in logical coordinates; the held piece is drawn here.
	/// </summary>
	private PointF mousePoint;

	public GLShogiElement(MoveNodeTree tree)
	{
		this.tree = tree ?? throw new ArgumentNullException(nameof(tree));
		// Each change of the current node is forwarded to the effect manager as a move.
		this.tree.CurrNodeChanged += OnCurrNodeChanged;
	}

	public static Bitmap DefaultPieceBitmap { get; } = LoadDefaultBitmap("Piece");
	public static Bitmap DefaultBoardBitmap { get; } = LoadDefaultBitmap("Board");
	public static Bitmap DefaultPieceBoxBitmap { get; } = LoadDefaultBitmap("PieceBox");

	private static Bitmap LoadDefaultBitmap(string type) =>
		new(new Uri(TheWhale.DataDir, $"Image/{type}/default.png").LocalPath);

	public EditMode EditMode { get; set; }

	/// <summary>
	/// 手前に置く側です。後手なら盤を180度回して描きます。
	/// </summary>
	public Colour ViewSide { get; set; } = Colour.Black;

	/// <summary>
	/// マウスでつかんでいる駒です。
	/// </summary>
	public MovingPiece? MovingPiece
	{
		get => GetValue<MovingPiece?>();
		set => SetValue(value);
	}

	public double BoardOpacity { get; set; } = 1.0;
	public Bitmap PieceBitmap { get; set; } = DefaultPieceBitmap;
	public Bitmap BoardBitmap { get; set; } = DefaultBoardBitmap;
	public Bitmap PieceBoxBitmap { get; set; } = DefaultPieceBoxBitmap;
	public string BlackPlayerName { get; set; } = string.Empty;
	public string WhitePlayerName { get; set; } = string.Empty;
	public TimeSpan BlackTime { get; set; }
	public TimeSpan WhiteTime { get; set; }
	public TimeSpan BlackTotalTime { get; set; }
	public TimeSpan WhiteTotalTime { get; set; }

	/// <summary>
	/// 対局者名と消費時間/持ち時間を描くかどうかです。
	/// </summary>
	public bool IsTimeVisible { get; set; }

	/// <summary>
	/// <see cref="MoveArrowList"/>の矢印を描くかどうかです。
	/// </summary>
	public bool IsArrowVisible { get; set; }
	public IReadOnlyList<MoveArrowInfo>? MoveArrowList { get; set; }
	public IReadOnlyList<MoveArrowInfo>? AutoPlayArrowList { get; set; }

	/// <summary>
	/// 駒の操作と指し手を伝えるエフェクトマネージャです。設定すると、その描画先をこの要素にします。
	/// </summary>
	public EffectManager? EffectManager
	{
		get => this.effectManager;
		set
		{
			this.effectManager = value;
			if (value is not null)
			{
				value.Container = this;
			}
		}
	}

	/// <summary>
	/// 成りと不成のどちらも指せるときに、成るかどうかを尋ねます。既定はメッセージボックスで尋ねます。
	/// </summary>
	public Func<bool> AskPromote { get; set; } = () =>
		DialogUtil.Show(TheWhale.MainWindow, "成りますか？", "成・不成の選択", MessageBoxButtons.YesNo) == DialogResult.Yes;

	/// <summary>
	/// 表示している局面です。
	/// </summary>
	public Board? Board => this.tree.ViewBoard;

	/// <summary>
	/// 論理画面での、盤の81升全体の矩形です。
	/// </summary>
	public RectangleF BoardSquareBounds => Layout(167, 9, 306, 342);

	public SizeF SquareSize => new(BoardSquareBounds.Width / 9, BoardSquareBounds.Height / 9);

	/// <summary>
	/// Effects added here are advanced in DoEnterFrame and removed once finished.
	/// </summary>
	public virtual void AddEffect(EffectObject effect) => this.effects.Add(effect);

	public void RemoveEffect(EffectObject effect) => this.effects.Remove(effect);

	public override void DoEnterFrame(TimeSpan elapsedTime)
	{
		// Iterates over a copy so an effect may add or remove effects while it runs. Finished
		// effects are removed only after all of them have run.
		foreach (var effect in this.effects.ToArray())
		{
			effect.DoEnterFrame(elapsedTime);
		}
		this.effects.RemoveAll(x => x.IsFinished);
	}

	private void OnCurrNodeChanged(object? sender, MakeMoveEventArgs e)
	{
		// Node changes without a move send nothing.
		if (e.Move is not null)
		{
			(this.effectManager as IEffectManager)?.Moved(e.Move, e.IsUndo);
		}
	}

	#region マウス
	public override void OnMouseDown(MouseEventArgs e)
	{
		var board = Board;
		// A second press while a piece is held is ignored, so only one piece is dragged at a time.
		if (e.Button != MouseButtons.Left || board is null || MovingPiece is not null)
		{
			return;
		}

		this.mousePoint = e.Location;
		// Play mode picks only when the view model allows moves from the GUI; other modes never
		// pick.
		var moving = EditMode switch
		{
			EditMode.Play when TheWhale.MainViewModel.CanMakeMoveByGui => PickToPlay(board, e.Location),
			EditMode.Edit => PickToEdit(board, e.Location),
			_ => null,
		};
		if (moving is not null)
		{
			MovingPiece = moving;
			// Only drags in Play mode are reported to the effect manager.
			if (EditMode == EditMode.Play)
			{
				(this.effectManager as IEffectManager)?.BeginMove(moving.Piece, moving.Square);
			}
		}
	}

	public override void OnMouseMove(MouseEventArgs e)
	{
		this.mousePoint = e.Location;
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		var moving = MovingPiece;
		if (e.Button != MouseButtons.Left || moving is null)
		{
			return;
		}

		// Cleared before dropping, so the held piece stops being drawn at the mouse even when the
		// drop does nothing.
		MovingPiece = null;
		// In Play mode the effect manager hears that the drag ended before the move is given to
		// the tree.
		if (EditMode == EditMode.Play)
		{
			(this.effectManager as IEffectManager)?.EndMove();
			DropToPlay(Board!, moving, e.Location);
		}
		else if (EditMode == EditMode.Edit)
		{
			DropToEdit(Board!, moving, e.Location);
		}
	}

	/// <summary>
	/// 手番側の盤上の駒か持ち駒をつかみ、動かせる升を求めます。
	/// </summary>
	private MovingPiece? PickToPlay(Board board, PointF point)
	{
		var square = HitSquare(point);
		// Off the board the hand stands are tried. The square stays Empty, which later marks the
		// move as a drop.
		var piece = square.IsEmpty() ? HandPieceAt(board, point) : At(board, square);
		if (piece.GetColour() != board.Turn)
		{
			return null;
		}

		var moving = new MovingPiece(piece, square);
		// A square counts as movable when a move to it is legal either with or without promotion.
		this.movableSquares = Board.Squares().Where(x => LegalMoves(board, moving, x).Any()).ToList();
		return moving;
	}

	/// <summary>
	/// 離した升への指し手を、成・不成のどちらも指せるときは尋ねてから棋譜木に指します。指せなければ何もしません。
	/// </summary>
	private void DropToPlay(Board board, MovingPiece moving, PointF point)
	{
		var moves = LegalMoves(board, moving, HitSquare(point)).ToList();
		// Two legal moves can only be the non-promoting and the promoting form, in that order, so
		// AskPromote true takes the second. A single legal move is taken without asking; with
		// none, nothing is played.
		var move = moves.Count == 2 ? moves[AskPromote() ? 1 : 0] : moves.FirstOrDefault();
		if (move is not null)
		{
			this.tree.DoMove(move);
		}
	}

	/// <summary>
	/// 升への指し手のうち指せるものを、不成、成の順に返します。
	/// </summary>
	private static IEnumerable<Move> LegalMoves(Board board, MovingPiece moving, Square dst)
	{
		// A picked piece with an Empty source is a drop, which has only one form.
		var moves = moving.Square.IsEmpty()
			? new[] { Move.CreateDrop(moving.Piece, dst) }
			: new[] { Move.CreateMove(moving.Piece, moving.Square, dst), Move.CreateMove(moving.Piece, moving.Square, dst, true) };
		return moves.Where(board.CanMove);
	}

	/// <summary>
	/// 盤上の駒、どちらかの持ち駒、駒箱の駒をつかみます。
	/// </summary>
	private MovingPiece? PickToEdit(Board board, PointF point)
	{
		var square = HitSquare(point);
		// Picks are tried in order: board square, then either hand, then the piece box.
		if (!square.IsEmpty())
		{
			var piece = At(board, square);
			// An empty square gives no pick.
			return piece == Piece.None ? null : new(piece, square);
		}

		var handPiece = HandPieceAt(board, point);
		if (handPiece != Piece.None)
		{
			return new(handPiece, Square.Empty);
		}

		var index = HitCell(BoxRect, point);
		// Box cells with no pieces left give no pick. The third argument marks the piece as taken
		// from the box.
		return index >= 0 && board.GetLeavePieceCount(BoxKinds[index]) > 0
			? new(BoxKinds[index], Square.Empty, true)
			: null;
	}

	/// <summary>
	/// 駒を盤上(元の升なら成りと先後を入れ替えます)、持ち駒、駒箱に置き、その局面を棋譜木の開始局面にします。
	/// 盤上の駒のある升に置いたときは、その駒は駒箱に入ります。置けない所なら何もしません。
	/// </summary>
	private void DropToEdit(Board board, MovingPiece moving, PointF point)
	{
		var target = HitSquare(point);
		var hand = new[] { Colour.Black, Colour.White }.FirstOrDefault(x => HandRect(x).Contains(point));
		// Rejects the drop when the point is on no square, hand or box, or when a king is dropped
		// on a hand; && binds tighter than ||.
		if (target.IsEmpty() && hand == Colour.None && !BoxRect.Contains(point) ||
			hand != Colour.None && moving.Piece.GetKind() == Piece.King)
		{
			return;
		}

		// The edit is built on a copy, and the tree sees only the finished board.
		var newBoard = board.Clone(false);
		// Takes the piece from its source: a board square is emptied and a hand loses one. A box
		// piece removes nothing here.
		if (!moving.Square.IsEmpty())
		{
			newBoard[moving.Square.GetFile(), moving.Square.GetRank()] = Piece.None;
		}
		else if (!moving.IsFromPieceBox)
		{
			newBoard.SetHand(moving.Piece, newBoard.GetHand(moving.Piece) - 1);
		}

		// Dropping in the box sets nothing, so the piece only leaves its source.
		if (!target.IsEmpty())
		{
			// Example: dropping a black silver back on its own square turns it into a black
			// promoted silver. A box piece takes the ViewSide colour. Any other piece is placed as
			// it was held, replacing whatever stood there.
			newBoard[target.GetFile(), target.GetRank()] =
				target == moving.Square ? NextEditPiece(moving.Piece) :
				moving.IsFromPieceBox ? PieceUtil.With(moving.Piece, ViewSide) :
				moving.Piece;
		}
		else if (hand != Colour.None)
		{
			// A piece put on a hand is unpromoted and takes the owner of that hand. For example, a
			// white promoted rook dropped on black's hand adds one black rook.
			var piece = PieceUtil.With(PieceUtil.Unpromote(moving.Piece), hand);
			newBoard.SetHand(piece, newBoard.GetHand(piece) + 1);
		}
		// Every accepted drop replaces the tree's root with the edited board.
		this.tree.SetRootBoard(newBoard);
	}

	/// <summary>
	/// 編集で同じ升に置き直した駒の次の状態です。先手の駒、その成駒、後手の駒、その成駒の順に回ります。
	/// </summary>
	private static Piece NextEditPiece(Piece piece)
	{
		// Example cycle: black silver, black promoted silver, white silver, white promoted silver,
		// then black silver again. A gold or king, which cannot promote, only switches colour.
		return piece.CanPromote() && !piece.IsPromoted()
			? piece.Promote()
			: PieceUtil.With(PieceUtil.Unpromote(piece), piece.GetColour().Flip());
	}

	/// <summary>
	/// 点のある持ち駒の枠の駒を返します。持っていない駒の枠や枠の外ならNoneです。
	/// </summary>
	private Piece HandPieceAt(Board board, PointF point)
	{
		foreach (var colour in new[] { Colour.Black, Colour.White })
		{
			// The first stand that contains the point decides. Cells past the hand kinds hold no
			// piece.
			var index = HitCell(HandRect(colour), point);
			if (index >= 0 && index < PieceUtil.HandKinds.Length)
			{
				var piece = PieceUtil.With(PieceUtil.HandKinds[index], colour);
				return board.GetHand(piece) > 0 ? piece : Piece.None;
			}
		}
		return Piece.None;
	}
	#endregion

	#region 配置
	/// <summary>
	/// Converts design units to the fractions Transform takes; Layout(167, 9, 306, 342) passes
	/// about (0.261, 0.025, 0.478, 0.95).
	/// </summary>
	private RectangleF Layout(double x, double y, double width, double height) =>
		Transform(x / DesignWidth, y / DesignHeight, width / DesignWidth, height / DesignHeight);

	/// <summary>
	/// The ViewSide stand sits at the lower right and the other at the upper left.
	/// </summary>
	private RectangleF HandRect(Colour colour) =>
		colour == ViewSide ? Layout(495, 225, 140, 90) : Layout(5, 45, 140, 90);

	private RectangleF NameRect(Colour colour) =>
		colour == ViewSide ? Layout(495, 318, 140, 40) : Layout(5, 2, 140, 40);

	private RectangleF BoxRect => Layout(5, 140, 140, 80);

	private RectangleF SquareRect(Square square)
	{
		var bounds = BoardSquareBounds;
		var size = SquareSize;
		// From black's view, file 9 is the left column and rank 1 the top row, so file 7, rank 7
		// lands at column 2, row 6. White's view mirrors both and gives column 6, row 2.
		var col = ViewSide == Colour.White ? square.GetFile() - 1 : 9 - square.GetFile();
		var row = ViewSide == Colour.White ? 9 - square.GetRank() : square.GetRank() - 1;
		return new RectangleF(bounds.X + col * size.Width, bounds.Y + row * size.Height, size.Width, size.Height);
	}

	/// <summary>
	/// 点のある升を返します。盤の外ならEmptyです。
	/// </summary>
	private Square HitSquare(PointF point)
	{
		var bounds = BoardSquareBounds;
		if (!bounds.Contains(point))
		{
			return Square.Empty;
		}
		// Inverse of SquareRect: column 2, row 6 from black's view gives file 7, rank 7.
		var col = (int)((point.X - bounds.X) / SquareSize.Width);
		var row = (int)((point.Y - bounds.Y) / SquareSize.Height);
		return ViewSide == Colour.White ? SquareUtil.Create(col + 1, 9 - row) : SquareUtil.Create(9 - col, row + 1);
	}

	/// <summary>
	/// 横4×縦2に分けた領域の枠の矩形です。
	/// </summary>
	private static RectangleF CellRect(RectangleF area, int index) =>
		new(area.X + index % 4 * area.Width / 4, area.Y + index / 4 * area.Height / 2, area.Width / 4, area.Height / 2);

	/// <summary>
	/// 点のある枠の番号を返します。領域の外なら-1です。
	/// </summary>
	private static int HitCell(RectangleF area, PointF point) =>
		area.Contains(point)
			? (int)((point.Y - area.Y) / (area.Height / 2)) * 4 + (int)((point.X - area.X) / (area.Width / 4))
			: -1;

	private static Piece At(Board board, Square square) => board[square.GetFile(), square.GetRank()];

	private static PointF Center(RectangleF rect) => new(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
	#endregion

	#region 描画
	public override void Render(Renderer renderer)
	{
		// The board image is drawn even when there is no position, so an empty board still shows.
		DrawImage(renderer, BoardBitmap, Layout(150, 0, 340, 360), BoardOpacity);
		var board = Board;
		if (board is null)
		{
			return;
		}

		var moving = MovingPiece;
		// The last moved square is tinted before the pieces are drawn, so the pieces appear over
		// the tint.
		if (!board.PrevMovedSquare.IsEmpty())
		{
			renderer.FillRectangle(SquareRect(board.PrevMovedSquare), LastMoveColor);
		}
		if (moving is not null && EditMode == EditMode.Play)
		{
			this.movableSquares.ForEach(x => renderer.FillRectangle(SquareRect(x), MovableColor));
		}
		// The held piece's source square is skipped, so the piece appears only at the mouse.
		foreach (var square in Board.Squares().Where(x => At(board, x) != Piece.None && x != moving?.Square))
		{
			DrawPiece(renderer, At(board, square), SquareRect(square));
		}

		RenderPieces(renderer, HandRect(Colour.Black), PieceUtil.HandKinds, Colour.Black, board.GetHand);
		RenderPieces(renderer, HandRect(Colour.White), PieceUtil.HandKinds, Colour.White, board.GetHand);
		if (EditMode == EditMode.Edit)
		{
			// The box uses the ViewSide colour, matching how DropToEdit colours box pieces placed
			// on the board.
			RenderPieces(renderer, BoxRect, BoxKinds, ViewSide, board.GetLeavePieceCount);
		}

		if (IsArrowVisible)
		{
			RenderArrows(renderer, MoveArrowList);
		}
		// Auto play arrows are drawn whatever IsArrowVisible says.
		RenderArrows(renderer, AutoPlayArrowList);

		if (IsTimeVisible)
		{
			RenderPlayer(renderer, Colour.Black, BlackPlayerName, BlackTime, BlackTotalTime);
			RenderPlayer(renderer, Colour.White, WhitePlayerName, WhiteTime, WhiteTotalTime);
		}

		// The held piece comes last, so it is drawn above everything else, centred on the mouse.
		if (moving is not null)
		{
			var size = SquareSize;
			DrawPiece(renderer, moving.Piece, new RectangleF(
				this.mousePoint.X - size.Width / 2, this.mousePoint.Y - size.Height / 2, size.Width, size.Height));
		}
	}

	private static void DrawImage(Renderer renderer, Bitmap bitmap, RectangleF rect, double opacity = 1.0) =>
		renderer.DrawImage(bitmap, rect, new RectangleF(0, 0, bitmap.Width, bitmap.Height), opacity);

	/// <summary>
	/// 駒画像から駒を切り出して描きます。
	/// </summary>
	private void DrawPiece(Renderer renderer, Piece piece, RectangleF rect)
	{
		// The unpromoted kind minus one picks the column, so kind values must follow the image's
		// column order starting at one. The row is 0 for ViewSide pieces and 2 for the other side,
		// plus 1 if promoted.
		var col = (int)PieceUtil.Unpromote(piece.GetKind()) - 1;
		var row = (piece.GetColour() == ViewSide ? 0 : 2) + (piece.IsPromoted() ? 1 : 0);
		var width = PieceBitmap.Width / 8f;
		var height = PieceBitmap.Height / 4f;
		renderer.DrawImage(PieceBitmap, rect, new RectangleF(col * width, row * height, width, height));
	}

	/// <summary>
	/// 駒台(駒箱)の画像の上に、枚数のある駒をその枚数とともに描きます。
	/// </summary>
	private void RenderPieces(Renderer renderer, RectangleF area, Piece[] kinds, Colour colour, Func<Piece, int> count)
	{
		DrawImage(renderer, PieceBoxBitmap, area);
		for (var i = 0; i < kinds.Length; i++)
		{
			var piece = PieceUtil.With(kinds[i], colour);
			// count is GetHand for the stands and GetLeavePieceCount for the box. Kinds with none
			// leave their cell blank, and a number is printed only from 2 up, right-aligned in the
			// cell's bottom third.
			var n = count(piece);
			if (n <= 0)
			{
				continue;
			}

			// Cells run left to right, then top to bottom, in a 4x2 grid, so index 5 is column 1
			// of the second row.
			var cell = CellRect(area, i);
			DrawPiece(renderer, piece, cell);
			if (n > 1)
			{
				renderer.DrawText(n.ToString(), new RectangleF(cell.X, cell.Bottom - cell.Height / 3, cell.Width, cell.Height / 3),
					cell.Height / 3, Color.Black, StringAlignment.Far);
			}
		}
	}

	private void RenderArrows(Renderer renderer, IReadOnlyList<MoveArrowInfo>? arrows)
	{
		// Special moves have no squares to join and are skipped.
		foreach (var arrow in (arrows ?? Array.Empty<MoveArrowInfo>()).Where(x => !x.Move.IsSpecialMove))
		{
			var move = arrow.Move;
			// A drop starts from the dropping side's hand cell for the piece kind.
			var from = Center(move.IsDrop
				? CellRect(HandRect(move.Colour), Array.IndexOf(PieceUtil.HandKinds, move.Piece.GetKind()))
				: SquareRect(move.SrcSquare));
			var to = Center(SquareRect(move.DstSquare));
			var angle = Math.Atan2(to.Y - from.Y, to.X - from.X);
			renderer.DrawLine(from, to, arrow.Color, 4);
			// The arrowhead is two 12-unit strokes back from the tip, 0.5 radians to either side
			// of the shaft's direction.
			foreach (var side in new[] { -0.5, 0.5 })
			{
				var head = new PointF((float)(to.X - 12 * Math.Cos(angle + side)), (float)(to.Y - 12 * Math.Sin(angle + side)));
				renderer.DrawLine(to, head, arrow.Color, 4);
			}
		}
	}

	/// <summary>
	/// 対局者名と、消費時間/持ち時間を描きます。
	/// </summary>
	private void RenderPlayer(Renderer renderer, Colour colour, string name, TimeSpan time, TimeSpan totalTime)
	{
		// Minutes are the whole total and are not capped at an hour, so 75 min 5 s shows as 75:05.
		static string Format(TimeSpan t) => $"{(int)t.TotalMinutes:00}:{t.Seconds:00}";

		var rect = NameRect(colour);
		var line = rect.Height / 2;
		var mark = colour == Colour.Black ? "☗" : "☖";
		renderer.DrawText(mark + name, new RectangleF(rect.X, rect.Y, rect.Width, line), line * 0.7f, Color.Black, StringAlignment.Near);
		renderer.DrawText($"{Format(time)} / {Format(totalTime)}", new RectangleF(rect.X, rect.Y + line, rect.Width, line),
			line * 0.7f, Color.Black, StringAlignment.Near);
	}
	#endregion
}
