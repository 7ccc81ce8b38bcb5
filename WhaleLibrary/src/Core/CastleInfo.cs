/*
 * Recognises castle formations: each entry lists pieces and squares from Black's side, and Detect
 * reports every entry that has a square equal to the given square and all of whose pieces stand in
 * place for the given colour. White is checked by mirroring each square point-symmetrically.
 */
namespace WhaleLibrary.Core;

/// <summary>
/// 囲いの形です。駒の配置は先手側から見たもので、後手は盤を180度回して調べます。
/// </summary>
public sealed class CastleInfo
{
    /// <summary>
    /// 囲いの一覧です。発展した形ほど先に並べます。
    /// </summary>
    private static readonly CastleInfo[] Table =
    {
        new("銀冠", new[] { "高美濃囲い", "美濃囲い", "片美濃囲い" },
            (Piece.King, Square.SQ28), (Piece.Silver, Square.SQ27), (Piece.Gold, Square.SQ38), (Piece.Gold, Square.SQ47)),
        new("高美濃囲い", new[] { "美濃囲い", "片美濃囲い" },
            (Piece.King, Square.SQ28), (Piece.Silver, Square.SQ38), (Piece.Gold, Square.SQ49), (Piece.Gold, Square.SQ47)),
        new("美濃囲い", new[] { "片美濃囲い" },
            (Piece.King, Square.SQ28), (Piece.Silver, Square.SQ38), (Piece.Gold, Square.SQ49), (Piece.Gold, Square.SQ58)),
        new("片美濃囲い", new string[0],
            (Piece.King, Square.SQ28), (Piece.Silver, Square.SQ38), (Piece.Gold, Square.SQ49)),
        new("矢倉囲い", new string[0],
            (Piece.King, Square.SQ88), (Piece.Gold, Square.SQ78), (Piece.Silver, Square.SQ77), (Piece.Gold, Square.SQ67)),
        new("穴熊", new string[0],
            (Piece.King, Square.SQ99), (Piece.Lance, Square.SQ98), (Piece.Knight, Square.SQ89), (Piece.Silver, Square.SQ88)),
        new("穴熊", new string[0],
            (Piece.King, Square.SQ19), (Piece.Lance, Square.SQ18), (Piece.Knight, Square.SQ29), (Piece.Silver, Square.SQ28)),
        new("舟囲い", new string[0],
            (Piece.King, Square.SQ78), (Piece.Gold, Square.SQ69), (Piece.Gold, Square.SQ58)),
    };

    private readonly (Piece Piece, Square Square)[] pieces;

    private CastleInfo(string name, string[] baseCastleList, params (Piece, Square)[] pieces)
    {
        Name = name;
        BaseCastleList = baseCastleList;
        this.pieces = pieces;
    }

    /// <summary>
    /// 囲いの名前を取得します。
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// この囲いの元になった、より簡単な囲いの名前を取得します。
    /// </summary>
    public IEnumerable<string> BaseCastleList { get; }

    /// <summary>
    /// すべての囲いを取得します。
    /// </summary>
    public static IEnumerable<CastleInfo> CastleTable => Table;

    /// <summary>
    /// 指定したマスに駒が来たことで完成した、その手番の囲いを返します。
    /// </summary>
    public static IEnumerable<CastleInfo> Detect(Board board, Colour colour, Square square)
    {
        return Table.Where(castle =>
            castle.pieces.Any(e => ToSquare(e.Square, colour) == square) &&
            castle.pieces.All(e =>
            {
                var sq = ToSquare(e.Square, colour);
                // Pieces must match exactly, colour and promotion included.
                return board[sq.GetFile(), sq.GetRank()] == PieceUtil.With(e.Piece, colour);
            }));
    }

    /// <summary>
    /// For White, file f and rank r become 10 - f and 10 - r; file 2, rank 8 becomes file 8, rank
    /// 2.
    /// </summary>
    private static Square ToSquare(Square square, Colour colour) =>
        colour == Colour.White ? SquareUtil.Create(10 - square.GetFile(), 10 - square.GetRank()) : square;
}
