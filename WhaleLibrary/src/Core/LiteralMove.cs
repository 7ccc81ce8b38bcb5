/*
 * Holds a move exactly as it is written in kifu notation, before it is matched against a position,
 * and turns it back into text. ShogiParser fills the properties. Validate checks that the fields
 * fit together without a board. ToString and the internal *Text properties rebuild the Japanese
 * notation, and SoundManager also reuses them word by word. The name tables here are indexed
 * directly by enum values, so their order is tied to Piece and SpecialMoveType.
 */
using System.Text;

namespace WhaleLibrary.Core;

/// <summary>
/// 駒の左右の位置を表す言葉(右、左、直)です。
/// </summary>
public enum RelFileType
{
    None,
    Right,
    Left,
    Straight,
}

/// <summary>
/// 駒の動作を表す言葉(上、引、寄)です。
/// </summary>
public enum RankMoveType
{
    None,
    Up,
    Back,
    Sideways,
}

/// <summary>
/// 成、不成、打の区別です。
/// </summary>
public enum LiteralActionType
{
    None,
    Promote,
    Unpromote,
    Drop,
}

/// <summary>
/// 棋譜に書かれた形のままの指し手です。
/// </summary>
/// <remarks>
/// 局面がないと実際の指し手にはならないため、
/// BoardExtension.ConvertMoveFromLiteral で局面と合わせて変換します。
/// </remarks>
public sealed class LiteralMove
{
    /// <summary>
    /// Indexed by the kind value of Piece: 1–8 are the unpromoted kinds, and 17–23 are a kind plus
    /// the promoted flag 16, so ProPawn (17) gives "と". Unused slots, including 21 for a promoted
    /// Gold, are empty.
    /// </summary>
    internal static readonly string[] PieceNames =
    {
        "", "歩", "香", "桂", "銀", "金", "角", "飛", "玉",
        "", "", "", "", "", "", "", "",
        "と", "成香", "成桂", "成銀", "", "馬", "龍",
    };
    /// <summary>
    /// Indexed by the SpecialMoveType value, so the entries must stay in the enum's order; None
    /// maps to the empty first entry.
    /// </summary>
    internal static readonly string[] SpecialNames =
    {
        "", "中断", "投了", "持将棋", "千日手", "連続王手の千日手", "切れ負け", "反則負け", "詰み", "最大手数",
    };
    /// <summary>
    /// Full-width digits for files and kanji numerals for ranks, indexed by the number minus one;
    /// ShogiParser.ToNumber also reads ranks back through RankChars.
    /// </summary>
    internal const string FileChars = "１２３４５６７８９";
    internal const string RankChars = "一二三四五六七八九";

    /// <summary>
    /// 手番の印がない場合はNoneです。
    /// </summary>
    public Colour Colour { get; set; }
    public Square DstSquare { get; set; }
    /// <summary>
    /// 「同」で書かれた指し手かどうかです。
    /// </summary>
    public bool SameAsOld { get; set; }
    /// <summary>
    /// 書かれた駒の種類です(手番は持ちません)。
    /// </summary>
    public Piece Piece { get; set; }
    public RelFileType RelFileType { get; set; }
    public RankMoveType RankMoveType { get; set; }
    public LiteralActionType ActionType { get; set; }
    /// <summary>
    /// 「(77)」のように書かれた移動元です。
    /// </summary>
    public Square SrcSquare { get; set; }
    public SpecialMoveType SpecialMoveType { get; set; }
    /// <summary>
    /// 特殊な指し手が、書かれた手番の相手のものかどうかです。(反則勝ちは相手の反則負けです)
    /// </summary>
    public bool IsOpponentSpecialMove { get; set; }

    public bool IsSpecialMove => SpecialMoveType != SpecialMoveType.None;

    /// <summary>
    /// 指し手として必要な要素がそろっているか調べます。
    /// </summary>
    public bool Validate()
    {
        if (IsSpecialMove) return true;
        // Piece holds only the kind, so its colour must read as Black (no white flag); a missing
        // or white-flagged piece fails.
        if (Piece == Piece.None || Piece.GetColour() != Colour.Black) return false;
        // A move written with 同 reuses the previous destination, so only other moves need a square
        // here.
        if (!SameAsOld && DstSquare.IsEmpty()) return false;
        if (ActionType == LiteralActionType.Drop)
        {
            // A drop must have no written source, and neither a promoted piece nor a king can be
            // dropped.
            return SrcSquare.IsEmpty() && !Piece.IsPromoted() && Piece != Piece.King;
        }
        // Both Promote and Unpromote need a piece that can still promote; a plain move with action
        // None always passes.
        return ActionType == LiteralActionType.None || Piece.CanPromote() && !Piece.IsPromoted();
    }

    /// <summary>
    /// 右・左・直の言葉です。
    /// </summary>
    internal string RelFileText => RelFileType == RelFileType.Right ? "右" : RelFileType == RelFileType.Left ? "左" :
        RelFileType == RelFileType.Straight ? "直" : "";

    /// <summary>
    /// 上・引・寄の言葉です。
    /// </summary>
    internal string RankMoveText => RankMoveType == RankMoveType.Up ? "上" : RankMoveType == RankMoveType.Back ? "引" :
        RankMoveType == RankMoveType.Sideways ? "寄" : "";

    /// <summary>
    /// 成・不成・打の言葉です。
    /// </summary>
    internal string ActionText => ActionType == LiteralActionType.Promote ? "成" : ActionType == LiteralActionType.Unpromote ? "不成" :
        ActionType == LiteralActionType.Drop ? "打" : "";

    public override string ToString()
    {
        var sb = new StringBuilder();
        if (Colour == Colour.Black) sb.Append('▲');
        if (Colour == Colour.White) sb.Append('△');
        if (IsSpecialMove)
        {
            // A special move prints only the mark and a name; an opponent's illegal move prints as
            // 反則勝ち instead of the table entry.
            return sb.Append(IsOpponentSpecialMove ? "反則勝ち" : SpecialNames[(int)SpecialMoveType]).ToString();
        }

        if (SameAsOld)
        {
            sb.Append("同　");
        }
        else if (!DstSquare.IsEmpty())
        {
            // For example SQ76 picks FileChars[6] and RankChars[5] and is written as ７六.
            sb.Append(FileChars[DstSquare.GetFile() - 1]).Append(RankChars[DstSquare.GetRank() - 1]);
        }

        sb.Append(PieceNames[(int)Piece.GetKind()]);
        sb.Append(RelFileText).Append(RankMoveText).Append(ActionText);
        if (!SrcSquare.IsEmpty())
        {
            // The source is written in half-width digits, so SQ77 appends (77), the form that
            // ShogiParser's src group accepts.
            sb.Append('(').Append(SrcSquare.GetFile()).Append(SrcSquare.GetRank()).Append(')');
        }
        return sb.ToString();
    }
}
