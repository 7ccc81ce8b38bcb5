/*
 * Represents a concrete move that a board can play: a normal move, a drop, or a special move such
 * as resigning. The three factory methods set the private-set properties. A drop is recognised by
 * an empty source square, not by a stored flag, and a special move by a non-None SpecialMoveType.
 * Validate checks consistency without a position, ToString goes through LiteralMove to produce
 * notation that ShogiParser reads back, and equality counts the piece only for drops.
 */
namespace WhaleLibrary.Core;

/// <summary>
/// 指し手の動作の種類です。
/// </summary>
public enum ActionType
{
    /// <summary>
    /// 普通の移動(成らない)
    /// </summary>
    None,
    /// <summary>
    /// 駒打ち
    /// </summary>
    Drop,
    /// <summary>
    /// 成り
    /// </summary>
    Promote,
}

/// <summary>
/// 投了などの特殊な指し手の種類です。
/// </summary>
public enum SpecialMoveType
{
    None,
    Interrupt,
    Resign,
    Jishogi,
    Sennichite,
    OuteSennichite,
    TimeUp,
    IllegalMove,
    CheckMate,
    MaxMoves,
}

/// <summary>
/// 指し手を表します。
/// </summary>
/// <remarks>
/// Pieceは動かす前の(手番付きの)駒です。TookPieceは局面で指されたときに設定されます。
/// </remarks>
public sealed class Move : IEquatable<Move>
{
    public Colour Colour { get; private set; }
    public Piece Piece { get; private set; }
    public Square SrcSquare { get; private set; }
    public Square DstSquare { get; private set; }
    public bool IsPromote { get; set; }
    public Piece TookPiece { get; set; }
    public SpecialMoveType SpecialMoveType { get; private set; }

    public bool IsSpecialMove => SpecialMoveType != SpecialMoveType.None;
    /// <summary>
    /// Special moves also have an empty source, so they are excluded here; otherwise moves made by
    /// CreateSpecial would count as drops.
    /// </summary>
    public bool IsDrop => !IsSpecialMove && SrcSquare.IsEmpty();

    /// <summary>
    /// Drop is checked first, so a drop never reports Promote even if IsPromote is set.
    /// </summary>
    public ActionType ActionType =>
        IsDrop ? ActionType.Drop :
        IsPromote ? ActionType.Promote :
        ActionType.None;

    /// <summary>
    /// 盤上の駒を動かす指し手を作ります。
    /// </summary>
    public static Move CreateMove(Piece piece, Square src, Square dst, bool isPromote = false)
    {
        return new Move
        {
            Colour = piece.GetColour(),
            Piece = piece,
            SrcSquare = src,
            DstSquare = dst,
            IsPromote = isPromote,
        };
    }

    /// <summary>
    /// 駒打ちの指し手を作ります。
    /// </summary>
    public static Move CreateDrop(Piece piece, Square dst)
    {
        // SrcSquare stays at its default Empty, and that is what makes IsDrop true.
        return new Move
        {
            Colour = piece.GetColour(),
            Piece = piece,
            DstSquare = dst,
        };
    }

    /// <summary>
    /// 投了などの特殊な指し手を作ります。
    /// </summary>
    public static Move CreateSpecial(SpecialMoveType type, Colour turn)
    {
        return new Move
        {
            Colour = turn,
            SpecialMoveType = type,
        };
    }

    /// <summary>
    /// 局面によらない範囲で、指し手が正しいか調べます。
    /// </summary>
    public bool Validate()
    {
        if (Colour == Colour.None)
        {
            return false;
        }

        if (IsSpecialMove)
        {
            // Only values named in SpecialMoveType pass; an integer cast outside the enum fails.
            return Enum.IsDefined(typeof(SpecialMoveType), SpecialMoveType);
        }

        // Piece carries its colour, so a white piece in a Black move fails here.
        if (DstSquare.IsEmpty() || Piece.GetColour() != Colour)
        {
            return false;
        }

        if (IsDrop)
        {
            var kind = Piece.GetKind();
            // The droppable kinds are Pawn through Rook (1–7); the King (8) and every promoted
            // kind (17 and above) fall outside this range.
            return !IsPromote && Piece.Pawn <= kind && kind < Piece.King;
        }

        // Example: CreateMove(Silver, SQ77, SQ68, true) passes, while promoting a Gold or a Dragon
        // fails.
        return SrcSquare != DstSquare && (!IsPromote || Piece.CanPromote() && !Piece.IsPromoted());
    }

    /// <summary>
    /// 「▲７六歩(77)」のような、ShogiParserで読み戻せる日本語の指し手にします。
    /// </summary>
    public override string ToString()
    {
        // Only the kind is passed because the mark already carries the side; CreateMove(Pawn,
        // SQ77, SQ76) becomes ▲７六歩(77).
        return new LiteralMove
        {
            Colour = Colour,
            SpecialMoveType = SpecialMoveType,
            DstSquare = DstSquare,
            Piece = Piece.GetKind(),
            ActionType = IsDrop ? LiteralActionType.Drop : IsPromote ? LiteralActionType.Promote : LiteralActionType.None,
            SrcSquare = SrcSquare,
        }.ToString();
    }

    public bool Equals(Move? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;

        // For board moves the piece is left out, so two moves with the same colour, squares and
        // promotion are equal whatever Piece holds; TookPiece is never compared.
        return Colour == other.Colour &&
            SpecialMoveType == other.SpecialMoveType &&
            SrcSquare == other.SrcSquare &&
            DstSquare == other.DstSquare &&
            IsPromote == other.IsPromote &&
            (!IsDrop || Piece == other.Piece);
    }

    public override bool Equals(object? obj) => Equals(obj as Move);

    public override int GetHashCode()
    {
        // Piece is mixed in only for drops, matching Equals, so equal moves always get the same
        // hash.
        return ((int)Colour << 24) ^ ((int)SpecialMoveType << 20) ^ ((int)SrcSquare << 12) ^
            ((int)DstSquare << 4) ^ (IsPromote ? 1 : 0) ^ (IsDrop ? (int)Piece << 8 : 0);
    }

    public static bool operator ==(Move? x, Move? y) => x is null ? y is null : x.Equals(y);
    public static bool operator !=(Move? x, Move? y) => !(x == y);
}
