/*
 * Parses one move written in KIF or KI2 style Japanese into a LiteralMove. A single compiled
 * regular expression, built from the piece and special-move tables, matches from the start of the
 * text. ParseMove then maps each named group to a LiteralMove field. No position is consulted, so
 * 同 and the 右/左/上 qualifiers stay unresolved until the move is converted against a board.
 */
using System.Text.RegularExpressions;

namespace WhaleLibrary.Core;

/// <summary>
/// KIF、KI2形式などで書かれた指し手を解析します。
/// </summary>
public static class ShogiParser
{
    /// <summary>
    /// Accepts variant spellings (王, 杏, 圭, 全, 竜) that map to the same Piece values that LiteralMove
    /// writes.
    /// </summary>
    private static readonly Dictionary<string, Piece> PieceTable = new()
    {
        ["歩"] = Piece.Pawn, ["香"] = Piece.Lance, ["桂"] = Piece.Knight, ["銀"] = Piece.Silver,
        ["金"] = Piece.Gold, ["角"] = Piece.Bishop, ["飛"] = Piece.Rook, ["玉"] = Piece.King, ["王"] = Piece.King,
        ["と"] = Piece.ProPawn, ["成香"] = Piece.ProLance, ["杏"] = Piece.ProLance,
        ["成桂"] = Piece.ProKnight, ["圭"] = Piece.ProKnight, ["成銀"] = Piece.ProSilver, ["全"] = Piece.ProSilver,
        ["馬"] = Piece.Horse, ["龍"] = Piece.Dragon, ["竜"] = Piece.Dragon,
    };

    /// <summary>
    /// Several names share a type: 時間切れ maps to TimeUp, 入玉勝ち to Jishogi, and 反則勝ち to IllegalMove,
    /// which ParseMove marks as the opponent's.
    /// </summary>
    private static readonly Dictionary<string, SpecialMoveType> SpecialTable = new()
    {
        ["中断"] = SpecialMoveType.Interrupt, ["投了"] = SpecialMoveType.Resign,
        ["持将棋"] = SpecialMoveType.Jishogi, ["千日手"] = SpecialMoveType.Sennichite,
        ["連続王手の千日手"] = SpecialMoveType.OuteSennichite, ["切れ負け"] = SpecialMoveType.TimeUp,
        ["時間切れ"] = SpecialMoveType.TimeUp, ["反則負け"] = SpecialMoveType.IllegalMove,
        ["詰み"] = SpecialMoveType.CheckMate, ["最大手数"] = SpecialMoveType.MaxMoves,
        ["反則勝ち"] = SpecialMoveType.IllegalMove, ["入玉勝ち"] = SpecialMoveType.Jishogi,
    };

    /// <summary>
    /// Alternatives are sorted longest first because regex alternation takes the first branch that
    /// matches, so a name that begins with a shorter name is still matched whole. The destination
    /// file accepts half- or full-width digits and the rank also accepts kanji, while the source in
    /// parentheses accepts only half-width digits.
    /// </summary>
    private static readonly Regex MoveRegex = new(
        @"^\s*(?<mark>[▲△☗☖]?)\s*(?:" +
        "(?<special>" + string.Join("|", SpecialTable.Keys.OrderByDescending(k => k.Length)) + ")|" +
        @"(?:(?<same>同)[\s　]*|(?<file>[1-9１-９])(?<rank>[1-9１-９一二三四五六七八九]))" +
        "(?<piece>" + string.Join("|", PieceTable.Keys.OrderByDescending(k => k.Length)) + ")" +
        @"(?<rel>[右左直]?)(?<move>[上引寄]?)(?<action>不成|成|打|生)?" +
        @"(?:\((?<src>[1-9]{2})\))?)",
        RegexOptions.Compiled);

    /// <summary>
    /// 指し手を解析します。isNeedEndがtrueの場合は、文字列全体が一つの指し手である必要があります。
    /// </summary>
    public static LiteralMove? ParseMove(string text, bool isNeedEnd)
    {
        var parsedText = string.Empty;
        // The matched text is thrown away.
        return ParseMove(text, isNeedEnd, ref parsedText);
    }

    /// <summary>
    /// 文字列の先頭から指し手を一つ解析し、解析に使った部分をparsedTextに返します。
    /// </summary>
    public static LiteralMove? ParseMove(string text, bool isNeedEnd, ref string parsedText)
    {
        if (string.IsNullOrEmpty(text)) return null;

        var m = MoveRegex.Match(text);
        if (!m.Success) return null;
        // The pattern is anchored at the start, so m.Length is where the match ends; with
        // isNeedEnd set, only whitespace may follow it.
        if (isNeedEnd && !string.IsNullOrWhiteSpace(text.Substring(m.Length))) return null;

        var move = new LiteralMove
        {
            Colour = m.Groups["mark"].Value switch
            {
                "▲" or "☗" => Colour.Black,
                "△" or "☖" => Colour.White,
                _ => Colour.None,
            },
        };

        if (m.Groups["special"].Success)
        {
            move.SpecialMoveType = SpecialTable[m.Groups["special"].Value];
            // 反則勝ち is stored as the opponent's illegal move, so LiteralMove.ToString writes it
            // back as 反則勝ち.
            move.IsOpponentSpecialMove = m.Groups["special"].Value == "反則勝ち";
        }
        else
        {
            move.SameAsOld = m.Groups["same"].Success;
            if (!move.SameAsOld)
            {
                // The regex guarantees a digit or kanji here, so ToNumber returns 1–9 on this
                // path.
                move.DstSquare = SquareUtil.Create(ToNumber(m.Groups["file"].Value[0]), ToNumber(m.Groups["rank"].Value[0]));
            }
            move.Piece = PieceTable[m.Groups["piece"].Value];
            move.RelFileType = m.Groups["rel"].Value switch
            {
                "右" => RelFileType.Right,
                "左" => RelFileType.Left,
                "直" => RelFileType.Straight,
                _ => RelFileType.None,
            };
            move.RankMoveType = m.Groups["move"].Value switch
            {
                "上" => RankMoveType.Up,
                "引" => RankMoveType.Back,
                "寄" => RankMoveType.Sideways,
                _ => RankMoveType.None,
            };
            // 生 is accepted as another spelling of 不成.
            move.ActionType = m.Groups["action"].Value switch
            {
                "成" => LiteralActionType.Promote,
                "不成" or "生" => LiteralActionType.Unpromote,
                "打" => LiteralActionType.Drop,
                _ => LiteralActionType.None,
            };
            if (m.Groups["src"].Success)
            {
                var src = m.Groups["src"].Value;
                // "(77)" gives file 7 and rank 7; the regex excludes 0, so the result is always a
                // board square.
                move.SrcSquare = SquareUtil.Create(src[0] - '0', src[1] - '0');
            }
        }

        // Set only on success; on failure the caller's value is left unchanged.
        parsedText = m.Value;
        return move;
    }

    /// <summary>
    /// 半角・全角数字、漢数字を数値にします。
    /// </summary>
    private static int ToNumber(char c)
    {
        if ('1' <= c && c <= '9') return c - '0';
        if ('１' <= c && c <= '９') return c - '１' + 1;
        // A kanji numeral maps through RankChars, so 六 at index 5 gives 6; any other character
        // gives 0, which SquareUtil.Create turns into Empty.
        return LiteralMove.RankChars.IndexOf(c) + 1;
    }
}
