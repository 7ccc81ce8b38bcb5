/*
 * Encodes a piece as a small integer: the low bits give the kind (1–8), the value 16 marks
 * promotion and the value 32 marks a White piece. The helpers add, strip or test these bits.
 * GetKind drops only the colour, so a promoted piece keeps its promoted value, and Black pieces
 * are just the kind values.
 */
namespace WhaleLibrary.Core;

/// <summary>
/// 駒の種類です。先手の駒は種類の値そのもの、後手の駒は後手の印が付いた値になります。
/// </summary>
public enum Piece
{
    None = 0,
    Pawn = 1,
    Lance = 2,
    Knight = 3,
    Silver = 4,
    Gold = 5,
    Bishop = 6,
    Rook = 7,
    King = 8,
    ProPawn = Pawn | PieceUtil.PromotedFlag,
    ProLance = Lance | PieceUtil.PromotedFlag,
    ProKnight = Knight | PieceUtil.PromotedFlag,
    ProSilver = Silver | PieceUtil.PromotedFlag,
    Horse = Bishop | PieceUtil.PromotedFlag,
    Dragon = Rook | PieceUtil.PromotedFlag,
    /// <summary>
    /// Only the white king has a name; other white pieces exist only as unnamed values, such as
    /// Pawn with the white flag giving 33.
    /// </summary>
    WhiteKing = King | PieceUtil.WhiteFlag,
}

public static class PieceUtil
{
    internal const int PromotedFlag = 16;
    internal const int WhiteFlag = 32;

    /// <summary>
    /// 持駒になる駒の種類を、飛から歩の順に並べたものです。
    /// </summary>
    internal static readonly Piece[] HandKinds =
        { Piece.Rook, Piece.Bishop, Piece.Gold, Piece.Silver, Piece.Knight, Piece.Lance, Piece.Pawn };

    /// <summary>
    /// 成っていない駒の種類を、玉も含めて指定の手番の駒として返します。
    /// </summary>
    public static IEnumerable<Piece> RawTypes(Colour colour)
    {
        // Walks from Pawn to King inclusive (eight kinds), so the King is included and no promoted
        // kind is.
        for (var kind = Piece.Pawn; kind <= Piece.King; kind++)
        {
            yield return With(kind, colour);
        }
    }

    /// <summary>
    /// 駒の種類に手番を付けます。
    /// </summary>
    public static Piece With(Piece piece, Colour colour)
    {
        var kind = GetKind(piece);
        // Piece.None stays None for White, so a bare white flag is never produced.
        return (colour == Colour.White && kind != Piece.None) ? (Piece)((int)kind | WhiteFlag) : kind;
    }

    /// <summary>
    /// 手番を除いた駒の種類を返します。
    /// </summary>
    public static Piece GetKind(this Piece piece)
    {
        return (Piece)((int)piece & ~WhiteFlag);
    }

    /// <summary>
    /// 駒の手番を返します。駒が無い場合はNoneです。
    /// </summary>
    public static Colour GetColour(this Piece piece)
    {
        if (piece == Piece.None) return Colour.None;
        // Any value without the white flag counts as Black, including a bare kind.
        return ((int)piece & WhiteFlag) != 0 ? Colour.White : Colour.Black;
    }

    /// <summary>
    /// 成る前の駒を返します。手番はそのままです。
    /// </summary>
    public static Piece Unpromote(Piece piece)
    {
        return (Piece)((int)piece & ~PromotedFlag);
    }

    /// <summary>
    /// 成った駒を返します。手番はそのままです。
    /// </summary>
    public static Piece Promote(this Piece piece)
    {
        // A piece that can't promote, including one that is already promoted, comes back
        // unchanged.
        return CanPromote(piece) ? (Piece)((int)piece | PromotedFlag) : piece;
    }

    /// <summary>
    /// 成った駒かどうかを返します。
    /// </summary>
    public static bool IsPromoted(this Piece piece)
    {
        return ((int)piece & PromotedFlag) != 0;
    }

    /// <summary>
    /// 成ることのできる駒かどうかを返します。
    /// </summary>
    public static bool CanPromote(this Piece piece)
    {
        var kind = GetKind(piece);
        // The King (8) and every promoted kind (17 and above) are above Rook and fail; Gold is
        // excluded by name.
        return kind != Piece.None && kind != Piece.Gold && kind <= Piece.Rook;
    }
}
