/*
 * Converts between board moves and the literal moves of game records, and renders a position as a
 * BOD diagram or CSA text. Both conversions rely on GetCandidates, which collects moves of the
 * named piece to a destination, and FilterMoves, which narrows them by source square, drop word,
 * and the position and direction words. Reading keeps the first legal filtered candidate; writing
 * tries word combinations from fewest upward until only the moved piece remains.
 */
using System.Text;
using Ragnarok.Utility;
using WhaleLibrary.File.Csa;

namespace WhaleLibrary.Core;

/// <summary>
/// 局面と棋譜上の指し手を相互に変換します。
/// </summary>
public static class BoardExtension
{
    /// <summary>
    /// 棋譜上の指し手を局面上の指し手に変換します。
    /// </summary>
    /// <remarks>
    /// 候補が複数あるときは、multipleIsNullがtrueならnull、falseなら最初の指せる候補を返します。
    /// </remarks>
    public static Move? ConvertMoveFromLiteral(this Board board, LiteralMove literal, bool multipleIsNull)
    {
        if (board == null || literal == null) return null;

        // A literal without a colour is taken as the side to move; the opponent flag on a special
        // move flips that colour.
        var colour = literal.Colour != Colour.None ? literal.Colour : board.Turn;
        if (literal.IsSpecialMove)
        {
            return Move.CreateSpecial(literal.SpecialMoveType, literal.IsOpponentSpecialMove ? colour.Flip() : colour);
        }

        // A same-square literal takes its destination from the last moved square, which is Empty
        // with no earlier move, giving null.
        var dst = literal.SameAsOld ? board.PrevMovedSquare : literal.DstSquare;
        if (dst.IsEmpty()) return null;

        var candidates = FilterMoves(board, literal, GetCandidates(board, literal.Piece, colour, dst, literal.ActionType)).ToList();
        // && binds tighter than ||, so null comes from no candidates, or from several while
        // multipleIsNull is set. CanMove is still needed because GetCandidates may return a move
        // legal only with the other promotion choice.
        if (candidates.Count == 0 || candidates.Count > 1 && multipleIsNull) return null;
        return candidates.FirstOrDefault(board.CanMove);
    }

    /// <summary>
    /// 局面上の指し手を棋譜上の指し手に変換します。boardは指し手を指す前の局面です。
    /// </summary>
    /// <remarks>
    /// useSrcSquareがtrueならKIF形式(移動元付き)、falseならKI2形式で必要な最小限の言葉を付けます。
    /// </remarks>
    public static LiteralMove? ConvertLiteralFromMove(this Board board, Move move, bool useSrcSquare)
    {
        if (board == null || move == null) return null;
        if (move.IsSpecialMove)
        {
            // 手番でない側の反則負けは、手番側の反則勝ちとして書きます。
            var isOpponent = move.SpecialMoveType == SpecialMoveType.IllegalMove && move.Colour != board.Turn;
            return new LiteralMove { Colour = isOpponent ? board.Turn : move.Colour, SpecialMoveType = move.SpecialMoveType, IsOpponentSpecialMove = isOpponent };
        }

        // The piece is read from the board, so its promotion state is the current one, not the
        // move's.
        var piece = move.IsDrop ? move.Piece : board[move.SrcSquare.GetFile(), move.SrcSquare.GetRank()];
        if (piece == Piece.None || !board.CanMove(move)) return null;

        var literal = new LiteralMove
        {
            Colour = move.Colour,
            DstSquare = move.DstSquare,
            SameAsOld = board.PrevMovedSquare == move.DstSquare,
            Piece = piece.GetKind(),
        };
        // An unpromoted move gets the non-promotion word only when promoting on the same move
        // would also be legal.
        var canPromote = !move.IsDrop && !move.IsPromote &&
            board.CanMove(Move.CreateMove(piece, move.SrcSquare, move.DstSquare, true));
        var action = move.IsDrop ? LiteralActionType.Drop :
            move.IsPromote ? LiteralActionType.Promote :
            canPromote ? LiteralActionType.Unpromote : LiteralActionType.None;

        if (useSrcSquare)
        {
            literal.ActionType = action;
            literal.SrcSquare = move.SrcSquare;
            return literal;
        }

        // In KI2 the drop word is added only when needed, below.
        literal.ActionType = action == LiteralActionType.Drop ? LiteralActionType.None : action;
        // Candidates use the move's own promotion choice; drops are among them unless the move
        // promotes.
        var all = GetCandidates(board, literal.Piece, move.Colour, move.DstSquare,
            move.IsPromote ? LiteralActionType.Promote : LiteralActionType.None).ToList();
        if (move.IsDrop)
        {
            // 盤上の駒が動ける場合だけ「打」を付けます。
            if (all.Any(m => !m.IsDrop)) literal.ActionType = LiteralActionType.Drop;
            return literal;
        }

        // A stable order by two booleans gives: no words, then direction words alone, then
        // position words alone, then both, so the shortest wording that isolates the move wins.
        var words =
            from rel in new[] { RelFileType.None, RelFileType.Straight, RelFileType.Right, RelFileType.Left }
            from rank in new[] { RankMoveType.None, RankMoveType.Up, RankMoveType.Back, RankMoveType.Sideways }
            orderby rel != RelFileType.None, rel != RelFileType.None && rank != RankMoveType.None
            select (rel, rank);
        var boardMoves = all.Where(m => !m.IsDrop).ToList();
        foreach (var (rel, rank) in words)
        {
            literal.RelFileType = rel;
            literal.RankMoveType = rank;
            var found = FilterMoves(board, literal, boardMoves).ToList();
            // A combination is accepted only if exactly one candidate remains and it starts from
            // the move's source; one gold moving up and another sideways to the same square is
            // written with the up word alone. If none works, null is returned.
            if (found.Count == 1 && found[0].SrcSquare == move.SrcSquare) return literal;
        }
        return null;
    }

    /// <summary>
    /// KIF、KI2形式の局面図(BOD)にします。
    /// </summary>
    public static string ToBod(this Board board)
    {
        var sb = new StringBuilder();
        sb.AppendLine("後手の持駒：" + HandToBod(board, Colour.White));
        sb.AppendLine("  ９ ８ ７ ６ ５ ４ ３ ２ １");
        sb.AppendLine("+---------------------------+");
        // Rows run from rank 1 at the top to rank 9, each listing file 9 on the left down to file
        // 1, with White's pieces marked by a leading v.
        for (var rank = 1; rank <= 9; rank++)
        {
            sb.Append('|');
            for (var file = 9; file >= 1; file--)
            {
                var piece = board[file, rank];
                sb.Append(piece == Piece.None ? " ・" :
                    (piece.GetColour() == Colour.White ? "v" : " ") + BodPieceName(piece.GetKind()));
            }
            sb.Append('|').AppendLine(LiteralMove.RankChars[rank - 1].ToString());
        }
        sb.AppendLine("+---------------------------+");
        sb.AppendLine("先手の持駒：" + HandToBod(board, Colour.Black));
        sb.AppendLine(board.Turn == Colour.White ? "後手番" : "先手番");
        return sb.ToString();
    }

    /// <summary>
    /// 局面図では成香などの駒を一文字で書きます。
    /// </summary>
    private static string BodPieceName(Piece kind)
    {
        return kind switch
        {
            Piece.ProLance => "杏",
            Piece.ProKnight => "圭",
            Piece.ProSilver => "全",
            _ => LiteralMove.PieceNames[(int)kind],
        };
    }

    private static string HandToBod(Board board, Colour colour)
    {
        var items =
            from kind in PieceUtil.HandKinds
            let count = board.GetHand(PieceUtil.With(kind, colour))
            where count > 0
            select LiteralMove.PieceNames[(int)kind] + (count > 1 ? IntConverter.Convert(NumberType.KanjiWideNumber, count) : "");
        var text = string.Join("　", items);
        // Items are joined by full-width spaces with one trailing; an empty hand is written as なし.
        return text.Length > 0 ? text + "　" : "なし";
    }

    /// <summary>
    /// CSA形式の局面(P1～P9、P+、P-、手番)にします。
    /// </summary>
    public static string ToCsa(this Board board)
    {
        var sb = new StringBuilder();
        // Rows P1 to P9 list files 9 down to 1; an empty square takes three characters, like a
        // piece, so columns stay aligned.
        for (var rank = 1; rank <= 9; rank++)
        {
            sb.Append('P').Append(rank);
            for (var file = 9; file >= 1; file--)
            {
                var piece = board[file, rank];
                sb.Append(piece == Piece.None ? " * " :
                    (piece.GetColour() == Colour.White ? "-" : "+") + CsaExtension.PieceNames[piece.GetKind()]);
            }
            sb.AppendLine();
        }
        foreach (var colour in new[] { Colour.Black, Colour.White })
        {
            sb.Append(colour == Colour.Black ? "P+" : "P-");
            // Each piece in hand is written once per copy with the 00 prefix, walking RawTypes in
            // reverse.
            foreach (var piece in PieceUtil.RawTypes(colour).Reverse())
            {
                for (var i = 0; i < board.GetHand(piece); i++)
                {
                    sb.Append("00").Append(CsaExtension.PieceNames[piece.GetKind()]);
                }
            }
            sb.AppendLine();
        }
        sb.AppendLine(board.Turn == Colour.White ? "-" : "+");
        return sb.ToString();
    }

    /// <summary>
    /// 指定の駒で移動先に動ける指し手をすべて返します。右左直、上引寄の言葉は移動先に動ける同じ駒すべてから
    /// 選ぶので、成・不成の違いで指せない駒の手も返します。
    /// </summary>
    private static IEnumerable<Move> GetCandidates(Board board, Piece kind, Colour colour, Square dst, LiteralActionType action)
    {
        var piece = PieceUtil.With(kind, colour);
        // A drop is offered only for an unpromoted kind the side holds, and only when legal; a
        // Promote action excludes drops entirely.
        if (action != LiteralActionType.Promote && !kind.IsPromoted() && board.GetHand(piece) > 0)
        {
            var drop = Move.CreateDrop(piece, dst);
            if (board.CanMove(drop)) yield return drop;
        }
        if (action == LiteralActionType.Drop) yield break;

        foreach (var src in Board.Squares().Where(sq => board[sq.GetFile(), sq.GetRank()] == piece))
        {
            var move = Move.CreateMove(piece, src, dst, action == LiteralActionType.Promote);
            // Kept when either promotion choice is legal but yielded with the requested one, so
            // callers must check it again; this lets every piece that can reach the square take
            // part in word selection.
            if (board.CanMove(move) || board.CanMove(Move.CreateMove(piece, src, dst, !move.IsPromote))) yield return move;
        }
    }

    /// <summary>
    /// 移動元、「打」、右左直、上引寄の言葉で候補を絞り込みます。
    /// </summary>
    private static IEnumerable<Move> FilterMoves(Board board, LiteralMove literal, IEnumerable<Move> moves)
    {
        var list = moves.ToList();
        if (!literal.SrcSquare.IsEmpty())
        {
            // A known source square decides alone; no other word is applied.
            return list.Where(m => m.SrcSquare == literal.SrcSquare);
        }
        // 盤上の駒が動けるときは、「打」がなければ駒打ちではありません。
        if (literal.ActionType != LiteralActionType.Drop && list.Any(m => !m.IsDrop))
        {
            list = list.Where(m => !m.IsDrop).ToList();
        }

        // 手番から見た前方向への移動量と、右からの筋の位置
        int Forward(Move m) => (m.SrcSquare.GetRank() - m.DstSquare.GetRank()) * (m.Colour == Colour.White ? -1 : 1);
        // Forward is positive when moving toward the enemy; FromRight counts files from the
        // mover's right, so Black's file 1 and White's file 9 both give 1. The colour comes from
        // the first candidate, since all share it.
        var isWhite = list.FirstOrDefault()?.Colour == Colour.White;
        int FromRight(Square sq) => isWhite ? 10 - sq.GetFile() : sq.GetFile();

        list = literal.RankMoveType switch
        {
            RankMoveType.Up => list.Where(m => Forward(m) > 0).ToList(),
            RankMoveType.Back => list.Where(m => Forward(m) < 0).ToList(),
            RankMoveType.Sideways => list.Where(m => Forward(m) == 0).ToList(),
            _ => list,
        };
        if (list.Count == 0) return list;

        // Right keeps the smallest FromRight and Left the largest, and both keep nothing when all
        // sources share one file; Black golds on files 6 and 4 moving to 5,8 give min 4 and max 6,
        // so right picks file 4. Straight keeps a one-step forward move on the same file, never a
        // horse or dragon.
        var min = list.Min(m => FromRight(m.SrcSquare));
        var max = list.Max(m => FromRight(m.SrcSquare));
        return literal.RelFileType switch
        {
            RelFileType.Right => list.Where(m => FromRight(m.SrcSquare) == min && min != max),
            RelFileType.Left => list.Where(m => FromRight(m.SrcSquare) == max && min != max),
            RelFileType.Straight => list.Where(m => m.SrcSquare.GetFile() == m.DstSquare.GetFile() && Forward(m) == 1 &&
                m.Piece.GetKind() != Piece.Horse && m.Piece.GetKind() != Piece.Dragon),
            _ => list,
        };
    }
}
