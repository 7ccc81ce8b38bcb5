/*
 * Holds a shogi position as a 100-slot piece array and a per-colour hand table, with a move
 * history that DoMove, Undo and the redo list keep in step. DoMove validates through CanDoMove and
 * TryMove, which apply a move with Put and reverse it with Unput, so legality checks briefly
 * change the board before restoring it. Move generation comes from Reach, driven by the Steps
 * table written from Black's side and mirrored for White. Special moves sit only at the end of the
 * history and never change pieces, turn or MoveCount.
 */
namespace WhaleLibrary.Core;

/// <summary>
/// 局面を表します。盤上の駒、両者の持ち駒、手番、指し手の履歴を持ち、
/// 盤にも駒台にもない駒は駒箱にあるものとします。
/// </summary>
public sealed class Board
{
    /// <summary>
    /// Indexed by the enum value of a colourless, unpromoted kind (see HandKind), so entries must
    /// follow the numeric order of Piece; GetLeavePieceCount subtracts board and hand counts from
    /// these totals.
    /// </summary>
    private static readonly int[] MaxPieceCounts = { 0, 18, 4, 4, 4, 4, 2, 2, 2 };
    /// <summary>
    /// Built once in file-major order (file 1, ranks 1 to 9, first); every whole-board scan and
    /// first-match search follows this order.
    /// </summary>
    private static readonly Square[] AllSquares =
        Enumerable.Range(1, 9).SelectMany(file => Enumerable.Range(1, 9).Select(rank => SquareUtil.Create(file, rank))).ToArray();
    /// <summary>
    /// Movement deltas per colourless kind, shared by all boards and read only by Reach.
    /// </summary>
    private static readonly Dictionary<Piece, (int df, int dr, bool slide)[]> Steps = CreateSteps();

    /// <summary>
    /// Slot file * 10 + rank, so squares use indices 11 to 99, for example file 7 rank 6 at 76; the
    /// class reads this array both through ToIndex and through (int)sq, relying on the two to give
    /// the same slot.
    /// </summary>
    private readonly Piece[] pieces = new Piece[100];
    /// <summary>
    /// Hand counts indexed by [(int)colour, (int)hand kind]; Put and Unput change it directly,
    /// while SetHand rejects Colour.None and the king.
    /// </summary>
    private readonly int[,] hands = new int[3, 9];
    /// <summary>
    /// Each entry keeps the move, the piece that left its source before any promotion, and the
    /// captured piece, which is what Unput needs; special moves are stored with Piece.None for
    /// both.
    /// </summary>
    private readonly List<(Move Move, Piece Moved, Piece Took)> undoList = new();
    /// <summary>
    /// Moves taken back by Undo, newest last; DoMove consumes the top entry when the same move is
    /// replayed and clears the list for any other move.
    /// </summary>
    private readonly List<Move> redoList = new();
    /// <summary>
    /// Last moved square inherited by Clone(false), returned by PrevMovedSquare only when the
    /// history holds no ordinary move; ClearUndoList resets it.
    /// </summary>
    private Square prevMovedSquareBeforeHistory = Square.Empty;

    /// <summary>
    /// 平手の初期局面を作ります。
    /// </summary>
    public Board()
        : this(true)
    {
    }

    /// <summary>
    /// 局面を作ります。falseなら盤上にも駒台にも駒がなく、すべての駒が駒箱にあります。
    /// </summary>
    public Board(bool withInitPos)
    {
        Turn = Colour.Black;
        if (!withInitPos)
        {
            return;
        }

        var backRank = new[]
        {
            Piece.Lance, Piece.Knight, Piece.Silver, Piece.Gold, Piece.King,
            Piece.Gold, Piece.Silver, Piece.Knight, Piece.Lance,
        };
        // Rank 9 is Black's back rank and rank 1 White's; one backRank array fills both because
        // the lineup is symmetric, so file 5 gets a King at 5,9 and a White King at 5,1.
        for (var file = 1; file <= 9; file++)
        {
            this[file, 9] = backRank[file - 1];
            this[file, 7] = Piece.Pawn;
            this[file, 3] = PieceUtil.With(Piece.Pawn, Colour.White);
            this[file, 1] = PieceUtil.With(backRank[file - 1], Colour.White);
        }
        // Black's bishop and rook go on 8,8 and 2,8, and White's on the point-symmetric squares
        // 2,2 and 8,2.
        this[8, 8] = Piece.Bishop;
        this[2, 8] = Piece.Rook;
        this[2, 2] = PieceUtil.With(Piece.Bishop, Colour.White);
        this[8, 2] = PieceUtil.With(Piece.Rook, Colour.White);
    }

    /// <summary>
    /// 筋(1～9)と段(1～9)の升にある駒を取得または設定します。
    /// </summary>
    public Piece this[int file, int rank]
    {
        // ToIndex throws ArgumentOutOfRangeException for a file or rank outside 1 to 9, so
        // off-board access never returns a value.
        get => this.pieces[ToIndex(file, rank)];
        set => this.pieces[ToIndex(file, rank)] = value;
    }

    /// <summary>
    /// 手番を取得または設定します。
    /// </summary>
    public Colour Turn { get; set; }

    /// <summary>
    /// この局面までに指された手数を取得します。特殊な指し手は数えません。
    /// </summary>
    public int MoveCount { get; private set; }

    /// <summary>
    /// 最後に指された手を取得します。ない場合はnullです。
    /// </summary>
    public Move? LastMove => this.undoList.Count > 0 ? this.undoList[this.undoList.Count - 1].Move : null;

    /// <summary>
    /// 最後に駒が動いた升を取得します。履歴なしで複製した局面では、複製元で最後に駒が動いた升です。ない場合はEmptyです。
    /// </summary>
    public Square PrevMovedSquare
    {
        get
        {
            // Walks back past trailing special moves to the destination of the newest real move;
            // only when the history has none does it fall back to the square carried over by
            // Clone(false), or Empty.
            for (var i = this.undoList.Count - 1; i >= 0; i--)
            {
                if (!this.undoList[i].Move.IsSpecialMove)
                {
                    return this.undoList[i].Move.DstSquare;
                }
            }
            return this.prevMovedSquareBeforeHistory;
        }
    }

    /// <summary>
    /// 盤上のすべての升を返します。
    /// </summary>
    public static IEnumerable<Square> Squares() => AllSquares;

    /// <summary>
    /// 一組の駒の中にある、その種類の駒の枚数を返します。
    /// </summary>
    public static int GetMaxPieceCount(Piece piece) => MaxPieceCounts[(int)HandKind(piece)];

    /// <summary>
    /// 成らなければ行き所がなくなる指し手かどうかを返します。
    /// </summary>
    public static bool IsPromoteForce(Move move)
    {
        // Only ordinary board moves qualify; IsDeadSquare looks at move.Piece before moving, so a
        // Black pawn going to rank 1 or a Black knight going to rank 2 gives true, while an
        // already promoted piece never does.
        return !move.IsSpecialMove && !move.IsDrop && IsDeadSquare(move.Piece, move.DstSquare);
    }

    /// <summary>
    /// 二つの局面の盤上の駒と持ち駒が同じか調べます。指し手の履歴は比べません。
    /// </summary>
    /// <param name="compareTurn">trueなら手番も比べます。</param>
    public static bool BoardEquals(Board? x, Board? y, bool compareTurn)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x is null || y is null) return false;

        // Compares the whole 100-slot array and the flattened 3 by 9 hand table element by
        // element; history, MoveCount and PrevMovedSquare are ignored.
        return x.pieces.SequenceEqual(y.pieces) &&
            x.hands.Cast<int>().SequenceEqual(y.hands.Cast<int>()) &&
            (!compareTurn || x.Turn == y.Turn);
    }

    /// <summary>
    /// 持ち駒の枚数を返します。駒は手番付きで指定します。
    /// </summary>
    public int GetHand(Piece piece) => this.hands[(int)piece.GetColour(), (int)HandKind(piece)];

    /// <summary>
    /// 持ち駒の枚数を設定します。駒は手番付きで指定します。
    /// </summary>
    public void SetHand(Piece piece, int count)
    {
        var kind = HandKind(piece);
        // A promoted piece is accepted and stored under its unpromoted kind through HandKind. No
        // upper limit is checked here; Validate catches an excess through GetLeavePieceCount.
        if (piece.GetColour() == Colour.None || kind == Piece.King || count < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(piece), $"{piece}を{count}枚持ち駒にはできません。");
        }
        this.hands[(int)piece.GetColour(), (int)kind] = count;
    }

    /// <summary>
    /// 駒箱に残っている、その種類の駒の枚数を返します。
    /// </summary>
    public int GetLeavePieceCount(Piece piece)
    {
        var kind = HandKind(piece);
        // Counts this kind on the board for both colours, promoted ones included, then both hands;
        // pawns with 17 on the board and 1 in Black's hand give 18 - 17 - 1 - 0 = 0. A negative
        // result means more pieces than a set holds.
        return GetMaxPieceCount(kind) -
            AllSquares.Count(sq => HandKind(this.pieces[(int)sq]) == kind) -
            GetHand(PieceUtil.With(kind, Colour.Black)) -
            GetHand(PieceUtil.With(kind, Colour.White));
    }

    /// <summary>
    /// 筋にある、成っていない歩の枚数を返します。
    /// </summary>
    public int GetFilePawnCount(Colour colour, int file)
    {
        var pawn = PieceUtil.With(Piece.Pawn, colour);
        // Only an unpromoted pawn of that colour counts, so a promoted pawn on the file does not
        // block a pawn drop.
        return Enumerable.Range(1, 9).Count(rank => this[file, rank] == pawn);
    }

    /// <summary>
    /// 玉のある升を返します。玉がない場合はEmptyです。
    /// </summary>
    public Square GetKing(Colour colour)
    {
        var king = PieceUtil.With(Piece.King, colour);
        // Returns the first match in AllSquares order; with no king, FirstOrDefault gives
        // default(Square).
        return AllSquares.FirstOrDefault(sq => this.pieces[(int)sq] == king);
    }

    /// <summary>
    /// 手番側の玉に王手がかかっているか調べます。
    /// </summary>
    public bool IsChecked() => IsChecked(Turn);

    /// <summary>
    /// 指定の側の玉に王手がかかっているか調べます。
    /// </summary>
    public bool IsChecked(Colour colour)
    {
        var king = GetKing(colour);
        // A side without a king is never in check. Reach yields the first occupied square on a
        // ray, so an enemy slider that stops on the king still counts as attacking it.
        return !king.IsEmpty() && AllSquares.Any(sq =>
            this.pieces[(int)sq].GetColour() == colour.Flip() && Reach(sq).Contains(king));
    }

    /// <summary>
    /// 手番側が詰んでいるか調べます。
    /// </summary>
    public bool IsCheckMated() => IsChecked() && !LegalMoves(Turn, true).Any();

    /// <summary>
    /// 指し手がこの局面で指せる合法手か調べます。最後の手が投了などの特殊な指し手でも、
    /// 盤上の局面だけで調べます。局面は変わりません。
    /// </summary>
    public bool CanMove(Move move) => CanDoMove(move, MoveFlags.AllValidation | MoveFlags.AutoRemoveSpecialMove);

    /// <summary>
    /// 一連の指し手をこの局面から順に指せるか調べます。局面は変わりません。
    /// </summary>
    public bool CanMoveList(IEnumerable<Move> moves)
    {
        // Works on a history-free clone, so this board is never changed; All stops at the first
        // move DoMove rejects, and an empty sequence gives true.
        var board = Clone(false);
        return moves.All(move => board.DoMove(move));
    }

    /// <summary>
    /// 合法手だけを指します。指せない手ならfalseを返します。
    /// </summary>
    public bool DoMove(Move move) => DoMove(move, MoveFlags.DoMoveDefault);

    /// <summary>
    /// 指し手を指します。指せない手ならfalseを返し、局面は変わりません。
    /// 駒を取ったときは指し手のTookPieceにその駒を設定します。
    /// </summary>
    public bool DoMove(Move move, MoveFlags flags)
    {
        // With AutoPromote, a move that would leave its piece with no further move becomes a
        // promotion by setting IsPromote on the caller's Move object, before validation runs.
        if (move is not null && flags.HasFlag(MoveFlags.AutoPromote) && !move.IsPromote && IsPromoteForce(move))
        {
            move.IsPromote = true;
        }
        // CanDoMove returns false for null, so past this point move is non-null.
        if (!CanDoMove(move!, flags))
        {
            return false;
        }

        // Reached with a trailing special move only when flags contain AutoRemoveSpecialMove,
        // since CanDoMove refuses otherwise; dropping it keeps special moves from ever preceding a
        // real move.
        if (LastMove?.IsSpecialMove == true)
        {
            this.undoList.RemoveAt(this.undoList.Count - 1);
        }

        Piece moved = Piece.None, took = Piece.None;
        // Special moves only enter the history. For a real move, TookPiece is written back onto
        // the caller's Move and the turn passes to the side opposite the mover's colour, not
        // opposite the current Turn.
        if (!move!.IsSpecialMove)
        {
            took = Put(move, out moved);
            move.TookPiece = took;
            Turn = move.Colour.Flip();
            MoveCount++;
        }
        this.undoList.Add((move, moved, took));

        // Replaying the move on top of the redo list keeps the rest of that list for further redo;
        // any other move starts a new line of play, so the list is cleared.
        if (this.redoList.Count > 0 && this.redoList[this.redoList.Count - 1] == move)
        {
            this.redoList.RemoveAt(this.redoList.Count - 1);
        }
        else
        {
            this.redoList.Clear();
        }
        return true;
    }

    /// <summary>
    /// 最後の手を取り消します。取り消した手を返し、ない場合はnullを返します。
    /// </summary>
    public Move? Undo()
    {
        // With nothing to undo, the redo list is left untouched.
        if (this.undoList.Count == 0)
        {
            return null;
        }

        var (move, moved, took) = this.undoList[this.undoList.Count - 1];
        this.undoList.RemoveAt(this.undoList.Count - 1);
        // Turn returns to the mover of the undone move; a special move is only removed, yet still
        // goes onto the redo list.
        if (!move.IsSpecialMove)
        {
            Unput(move, moved, took);
            Turn = move.Colour;
            MoveCount--;
        }
        this.redoList.Add(move);
        return move;
    }

    /// <summary>
    /// 取り消しのための履歴を消します。
    /// </summary>
    public void ClearUndoList()
    {
        this.undoList.Clear();
        // Resetting the inherited square too makes PrevMovedSquare return Empty until the next
        // real move.
        this.prevMovedSquareBeforeHistory = Square.Empty;
    }

    /// <summary>
    /// やり直しのための履歴を消します。
    /// </summary>
    public void ClearRedoList() => this.redoList.Clear();

    /// <summary>
    /// 局面を複製します。
    /// </summary>
    /// <param name="keepViewEditState">trueなら指し手の履歴(最後の手を含む)も複製します。falseでも最後に駒が動いた升は引き継ぎます。</param>
    public Board Clone(bool keepViewEditState)
    {
        var board = new Board(false) { Turn = Turn, MoveCount = MoveCount };
        // With history copied, the inherited square is copied as is; without it, the current
        // PrevMovedSquare is folded in so the clone still reports it.
        board.prevMovedSquareBeforeHistory = keepViewEditState ? this.prevMovedSquareBeforeHistory : PrevMovedSquare;
        Array.Copy(this.pieces, board.pieces, this.pieces.Length);
        Array.Copy(this.hands, board.hands, this.hands.Length);
        if (keepViewEditState)
        {
            // AddRange copies the entries, so the Move references in the history are shared with
            // the original.
            board.undoList.AddRange(this.undoList);
            board.redoList.AddRange(this.redoList);
        }
        return board;
    }

    /// <summary>
    /// 盤上の駒を180度回して先後を入れ替え、持ち駒も入れ替えた局面を返します。手番はそのままです。
    /// </summary>
    public Board FlipPieces()
    {
        // Point-symmetric copy: file and rank become 10 minus themselves, so 7,7 maps to 3,3, and
        // each piece changes colour; history is not carried over.
        var board = new Board(false) { Turn = Turn, MoveCount = MoveCount };
        foreach (var sq in AllSquares)
        {
            var piece = this.pieces[(int)sq];
            board[10 - sq.GetFile(), 10 - sq.GetRank()] = PieceUtil.With(piece, piece.GetColour().Flip());
        }
        // The king is skipped because SetHand throws for it; each colour's hand is written into
        // the other's.
        foreach (var piece in PieceUtil.RawTypes(Colour.Black).Where(p => p != Piece.King))
        {
            var white = PieceUtil.With(piece, Colour.White);
            board.SetHand(piece, GetHand(white));
            board.SetHand(white, GetHand(piece));
        }
        return board;
    }

    /// <summary>
    /// 局面が正しいか調べます。駒の枚数、玉の数、行き所のない駒、二歩を調べます。
    /// </summary>
    public bool Validate()
    {
        // Requires a real colour to move, no kind beyond a full set, at most one king per side, no
        // file with two unpromoted pawns of one colour, and no piece that can never move again. A
        // missing king passes.
        return (Turn == Colour.Black || Turn == Colour.White) &&
            PieceUtil.RawTypes(Colour.Black).All(kind => GetLeavePieceCount(kind) >= 0) &&
            new[] { Colour.Black, Colour.White }.All(colour =>
                AllSquares.Count(sq => this.pieces[(int)sq] == PieceUtil.With(Piece.King, colour)) <= 1 &&
                Enumerable.Range(1, 9).All(file => GetFilePawnCount(colour, file) <= 1)) &&
            !AllSquares.Any(sq => IsDeadSquare(this.pieces[(int)sq], sq));
    }

    /// <summary>
    /// 指定の側の合法手を返します。
    /// </summary>
    /// <param name="checkPawnDropMate">falseなら打ち歩詰めを調べません。</param>
    internal IEnumerable<Move> LegalMoves(Colour colour, bool checkPawnDropMate)
    {
        // Filters lazily with full king-safety checks; each TryMove briefly changes this board, so
        // the board must not be changed while the sequence is being enumerated.
        return CandidateMoves(colour).Where(move => TryMove(move, true, checkPawnDropMate));
    }

    /// <summary>
    /// 駒の利きだけから指し手の候補を作ります。成り・不成の両方と、すべての駒打ちを含みます。
    /// </summary>
    private IEnumerable<Move> CandidateMoves(Colour colour)
    {
        // Also yields moves onto own pieces, promotions outside the zone and drops onto occupied
        // squares; IsValidMove inside TryMove discards these.
        foreach (var src in AllSquares)
        {
            var piece = this.pieces[(int)src];
            if (piece.GetColour() != colour)
            {
                continue;
            }
            foreach (var dst in Reach(src))
            {
                yield return Move.CreateMove(piece, src, dst);
                // A promotable piece gets both the promoting and the non-promoting move for every
                // destination.
                if (piece.CanPromote())
                {
                    yield return Move.CreateMove(piece, src, dst, true);
                }
            }
        }
        // Drops cover all 81 squares for each kind held; occupied squares, dead squares and a
        // second pawn on a file are filtered later.
        foreach (var piece in PieceUtil.RawTypes(colour).Where(p => GetHand(p) > 0))
        {
            foreach (var dst in AllSquares)
            {
                yield return Move.CreateDrop(piece, dst);
            }
        }
    }

    /// <summary>
    /// The order matters: a structural check, then refusal after a trailing special move unless
    /// AutoRemoveSpecialMove is set, then special moves pass with no board checks, and only
    /// ordinary moves reach the turn and TryMove checks, where pawn-drop mate is always tested if
    /// CheckChecked is set.
    /// </summary>
    private bool CanDoMove(Move move, MoveFlags flags)
    {
        if (move is null || !move.Validate())
        {
            return false;
        }
        if (LastMove?.IsSpecialMove == true && !flags.HasFlag(MoveFlags.AutoRemoveSpecialMove))
        {
            return false;
        }
        if (move.IsSpecialMove)
        {
            return true;
        }
        if (flags.HasFlag(MoveFlags.CheckTurn) && move.Colour != Turn)
        {
            return false;
        }
        return TryMove(move, flags.HasFlag(MoveFlags.CheckChecked), true);
    }

    /// <summary>
    /// 駒の動きの規則に合うか調べ、王手放置と打ち歩詰めは実際に指してから調べます。局面は元に戻します。
    /// </summary>
    private bool TryMove(Move move, bool checkChecked, bool checkPawnDropMate)
    {
        // Without checkChecked only movement rules apply, so a move leaving the own king in check
        // passes.
        if (!IsValidMove(move))
        {
            return false;
        }
        if (!checkChecked)
        {
            return true;
        }

        // Applies the move, tests whether the mover's own king is attacked and whether a pawn drop
        // mates, then restores; Unput must follow with the same moved and took values or the board
        // stays changed.
        var took = Put(move, out var moved);
        var result = !IsChecked(move.Colour) && !(checkPawnDropMate && IsPawnDropMate(move));
        Unput(move, moved, took);
        return result;
    }

    /// <summary>
    /// 指した後の局面で、その手が打ち歩詰めになっているか調べます。
    /// </summary>
    private bool IsPawnDropMate(Move move)
    {
        // Runs on the board after the drop. LegalMoves gets false so the opponent's replies do not
        // run this check again, which would recurse.
        var opponent = move.Colour.Flip();
        return move.IsDrop && move.Piece.GetKind() == Piece.Pawn &&
            IsChecked(opponent) && !LegalMoves(opponent, false).Any();
    }

    /// <summary>
    /// 駒の動き、駒取り、成り、二歩、行き所のない駒の規則に合うか調べます。
    /// </summary>
    private bool IsValidMove(Move move)
    {
        var dst = move.DstSquare;
        var target = this.pieces[(int)dst];
        if (move.IsDrop)
        {
            // A drop needs an empty square, a piece in hand, a square from which the piece can
            // still move, and for a pawn no unpromoted pawn of the same colour on that file.
            return target == Piece.None && GetHand(move.Piece) > 0 && !IsDeadSquare(move.Piece, dst) &&
                !(move.Piece.GetKind() == Piece.Pawn && GetFilePawnCount(move.Colour, dst.GetFile()) > 0);
        }

        var src = move.SrcSquare;
        // The source piece must equal move.Piece exactly, colour and promotion included; capturing
        // an own piece is refused here although Reach lists such squares.
        if (this.pieces[(int)src] != move.Piece || target.GetColour() == move.Colour || !Reach(src).Contains(dst))
        {
            return false;
        }
        // Promotion is allowed when the source or the destination lies in the mover's last three
        // ranks; a non-promotion is refused only if the piece would be stuck.
        return move.IsPromote
            ? IsPromotionZone(move.Colour, src) || IsPromotionZone(move.Colour, dst)
            : !IsDeadSquare(move.Piece, dst);
    }

    /// <summary>
    /// 盤上の駒を動かします。取った駒を返します。
    /// </summary>
    private Piece Put(Move move, out Piece moved)
    {
        // took is read before anything moves, so it is the captured piece or None; moved is the
        // piece before promotion, which Unput puts back.
        var took = this.pieces[(int)move.DstSquare];
        if (move.IsDrop)
        {
            moved = move.Piece;
            this.hands[(int)move.Colour, (int)HandKind(moved)]--;
        }
        else
        {
            moved = this.pieces[(int)move.SrcSquare];
            this.pieces[(int)move.SrcSquare] = Piece.None;
        }
        this.pieces[(int)move.DstSquare] = move.IsPromote ? moved.Promote() : moved;
        if (took != Piece.None)
        {
            // A captured piece enters the mover's hand under its unpromoted kind, so taking a
            // promoted rook adds one rook.
            this.hands[(int)move.Colour, (int)HandKind(took)]++;
        }
        return took;
    }

    /// <summary>
    /// Putで動かした駒を元に戻します。
    /// </summary>
    private void Unput(Move move, Piece moved, Piece took)
    {
        // Reverses Put: the captured piece leaves the hand, the moved piece returns to hand or
        // source, and the destination gets back what was there.
        if (took != Piece.None)
        {
            this.hands[(int)move.Colour, (int)HandKind(took)]--;
        }
        if (move.IsDrop)
        {
            this.hands[(int)move.Colour, (int)HandKind(moved)]++;
        }
        else
        {
            this.pieces[(int)move.SrcSquare] = moved;
        }
        this.pieces[(int)move.DstSquare] = took;
    }

    /// <summary>
    /// 升にある駒が動ける(利いている)升を返します。味方の駒がある升も含みます。
    /// </summary>
    private IEnumerable<Square> Reach(Square src)
    {
        var piece = this.pieces[(int)src];
        if (piece == Piece.None)
        {
            yield break;
        }

        // Steps are written for Black, where a smaller rank is forward; -1 mirrors them for White,
        // so a Black pawn on 7,7 reaches 7,6 and a White pawn on 3,3 reaches 3,4.
        var sign = piece.GetColour() == Colour.White ? -1 : 1;
        foreach (var (df, dr, slide) in Steps[piece.GetKind()])
        {
            var file = src.GetFile();
            var rank = src.GetRank();
            while (true)
            {
                file += df * sign;
                rank += dr * sign;
                var dst = SquareUtil.Create(file, rank);
                // Square.Empty from SquareUtil.Create ends this direction at the board edge.
                if (dst == Square.Empty)
                {
                    break;
                }
                yield return dst;
                // The first occupied square is still yielded, whoever owns it, and then a slider
                // stops; a non-sliding step stops after one square.
                if (!slide || this.pieces[(int)dst] != Piece.None)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 先手から見た駒の動きです。段の小さい方が前です。
    /// </summary>
    private static Dictionary<Piece, (int df, int dr, bool slide)[]> CreateSteps()
    {
        (int, int)[] forward = { (0, -1) };
        (int, int)[] orthogonal = { (0, -1), (0, 1), (-1, 0), (1, 0) };
        (int, int)[] diagonal = { (-1, -1), (1, -1), (-1, 1), (1, 1) };
        (int, int)[] gold = { (0, -1), (-1, -1), (1, -1), (-1, 0), (1, 0), (0, 1) };
        (int, int, bool)[] Of(bool slide, params (int df, int dr)[][] sets) =>
            sets.SelectMany(set => set).Select(d => (d.df, d.dr, slide)).ToArray();

        // Knight steps are two ranks forward and one file aside, so a Black knight on 2,9 reaches
        // 1,7 and 3,7. Horse and Dragon add one-step moves in the four directions their sliding
        // rays lack.
        return new Dictionary<Piece, (int, int, bool)[]>
        {
            [Piece.Pawn] = Of(false, forward),
            [Piece.Lance] = Of(true, forward),
            [Piece.Knight] = Of(false, new[] { (-1, -2), (1, -2) }),
            [Piece.Silver] = Of(false, forward, diagonal),
            [Piece.Gold] = Of(false, gold),
            [Piece.ProPawn] = Of(false, gold),
            [Piece.ProLance] = Of(false, gold),
            [Piece.ProKnight] = Of(false, gold),
            [Piece.ProSilver] = Of(false, gold),
            [Piece.King] = Of(false, orthogonal, diagonal),
            [Piece.Bishop] = Of(true, diagonal),
            [Piece.Rook] = Of(true, orthogonal),
            [Piece.Horse] = Of(true, diagonal).Concat(Of(false, orthogonal)).ToArray(),
            [Piece.Dragon] = Of(true, orthogonal).Concat(Of(false, diagonal)).ToArray(),
        };
    }

    /// <summary>
    /// 持ち駒としての駒の種類(手番なし、成りなし)を返します。
    /// </summary>
    private static Piece HandKind(Piece piece) => PieceUtil.Unpromote(piece.GetKind());

    /// <summary>
    /// 指す側から見た段(1が敵陣の一番奥)を返します。
    /// </summary>
    private static int RelativeRank(Colour colour, Square square) =>
        colour == Colour.White ? 10 - square.GetRank() : square.GetRank();

    /// <summary>
    /// Ranks 1 to 3 for Black and 7 to 9 for White.
    /// </summary>
    private static bool IsPromotionZone(Colour colour, Square square) => RelativeRank(colour, square) <= 3;

    /// <summary>
    /// 成っていない駒がその升で行き所をなくすかどうかを返します。
    /// </summary>
    private static bool IsDeadSquare(Piece piece, Square square)
    {
        // Uses the piece's own colour, so a White pawn on rank 9 has relative rank 1 and is dead.
        // Promoted and other kinds fall to the default case and are never dead.
        var rank = RelativeRank(piece.GetColour(), square);
        switch (piece.GetKind())
        {
            case Piece.Pawn:
            case Piece.Lance:
                return rank == 1;
            case Piece.Knight:
                return rank <= 2;
            default:
                return false;
        }
    }

    /// <summary>
    /// Maps file 3 rank 4 to 34; any square off the 9 by 9 board throws.
    /// </summary>
    private static int ToIndex(int file, int rank)
    {
        if (!SquareUtil.Validate(file, rank))
        {
            throw new ArgumentOutOfRangeException(nameof(file), $"{file}筋{rank}段は盤上にありません。");
        }
        return file * 10 + rank;
    }
}
