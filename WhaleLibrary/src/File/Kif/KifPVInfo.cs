/*
 * Converts candidate-move analysis (PVInfo) to and from a single KIF comment line of
 * space-separated tokens. ToComment writes a header, a one-based candidate number and label/value
 * pairs, ending with the concatenated moves. Parse drops one leading '*' and splits on spaces. It
 * then tries the labelled format (ParseVersion2) and falls back to a bare score followed by moves
 * (ParseVersion1). Both parsers rebuild the move list through ParsePVMoves, which replays moves on
 * a board clone. Any exception during parsing is logged and turns into null.
 */
namespace WhaleLibrary.File.Kif;

using System;
using System.Collections.Generic;
using System.Linq;
using WhaleLibrary.Core;
using Ragnarok;

public static class KifPVInfo
{
    /// <summary>
    /// A non-null index overrides pvInfo.Index. The written number is one-based, so index 0 becomes
    /// 候補1. Every item is joined with a single space, so a value must not contain an ASCII space or
    /// Parse will split it into two tokens.
    /// </summary>
    public static string? ToComment(PVInfo? pvInfo, int? index)
    {
        if (pvInfo == null)
            return null;

        var items = new List<string> { "**候補手" };
        items.Add($"候補{((index ?? pvInfo.Index) + 1)}");

        if (pvInfo.AnalyzeTime != TimeSpan.Zero)
        {
            var totalSeconds = pvInfo.AnalyzeTime.TotalSeconds;
            // For example, 125.5 s gives minutes = 2 and seconds = 5.5, written as "02:05.5".
            var minutes = (int)Math.Floor(totalSeconds / 60);
            var seconds = totalSeconds - (minutes * 60);
            items.Add("時間");              //ラベル
            items.Add($"{minutes:00}:{seconds:00.#}");     //時間
        }
        if (!string.IsNullOrEmpty(pvInfo.EngineName))
        {
            items.Add("エンジン");       //ラベル
            // Spaces in the engine name become ideographic spaces so the name stays one token when
            // Parse splits on " ".
            items.Add(pvInfo.EngineName.Replace(" ", "\u3000"));      //エンジン名
        }
        if (pvInfo.MultiPV > 0)
        {
            items.Add("MultiPV");       //ラベル
            items.Add(pvInfo.MultiPV.ToString());        //MultiPV値
        }
        // depthStr equals "/" only when both Depth and SelDepth are null or empty, so the depth
        // pair is skipped only then.
        var depthStr = pvInfo.Depth + "/" + pvInfo.SelDepth;
        if (depthStr != "/")
        {
            items.Add("深さ");       //ラベル
            items.Add(depthStr);      //深さ
        }
        if (pvInfo.Nodes > 0)
        {
            items.Add("ノード数");       //ラベル
            items.Add(pvInfo.Nodes.ToString());        //ノード数
        }
        if (pvInfo.Nps > 0)
        {
            items.Add("NPS");       //ラベル
            items.Add(pvInfo.Nps.ToString());        //NPS
        }
        if (pvInfo.Score != null)
        {
            // Any score type other than Value gets the MATE label, which ParseVersion2 reads back
            // with Score.ParseMate instead of ParseValue.
            var label = pvInfo.Score.ScoreType == ScoreType.Value ? "評価値" : "MATE";
            items.Add(label);       //ラベル
            items.Add(pvInfo.Score.Absolute.ToString());        //評価値
        }
        if (pvInfo.MoveList?.Any() == true)
        {
            var moveTexts = pvInfo.MoveList!.Select(e => e.ToString());
            items.Add("読み筋");       //読み筋
            // Moves are joined with no separator; ParsePVMoves splits them again by how much text
            // each parsed move consumed.
            items.Add(string.Join("", moveTexts));        //読み筋
        }
        return string.Join(" ", items);
    }

    public static PVInfo? Parse(Board board, string? line)
    {
        if (string.IsNullOrEmpty(line))
            return null;
        if (line![0] != '*')
            return null;

        try
        {
            var splits = line.Substring(1).Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (splits.Length == 0)
                return null;

            // ParseVersion2 returns null when the first token is not 候補手 or no score was found,
            // and then the bare-score format is tried on the same tokens.
            return ParseVersion2(board, splits) ?? ParseVersion1(board, splits);
        }
        catch (Exception ex)
        {
            Log.ErrorException(ex, $"KIFコメントの形式が正しくありません: {line}");
        }
        return null;
    }
    static PVInfo? ParseVersion1(Board board, string[] splits)
    {
        // In this format the first token must be a score. All remaining tokens are concatenated
        // back into one move string.
        var score = Score.ParseValue(splits[0], Colour.Black, ScoreBound.Exact);
        if (score == null)
            return null;
        var pvStr = string.Join("", splits.Skip(1));
        var moveList = ParsePVMoves(board, pvStr).ToList();
        return new PVInfo { Index = 0, Score = score, MoveList = moveList };
    }
    static PVInfo? ParseVersion2(Board board, string[] splits)
    {
        if (splits[0] != "候補手")
            return null;

        // A token like "候補3" gives candNo 3. The check fails if the token is missing, lacks the 候補
        // prefix, or has no integer after it.
        if (splits.Length <= 1 || !splits[1].StartsWith("候補")
            || !int.TryParse(splits[1].Substring(2), out var candNo))
            return null;

        // The index is clamped to 0..20, so 候補0 gives 0, 候補3 gives 2 and 候補50 gives 20.
        var index = Math.Min(Math.Max(0, candNo - 1), 20);

        // Reading past the end yields "" rather than null, so a label with no value goes to the
        // parsers as an empty string.
        string? ElementAt(int index)
        {
            return splits.ElementAtOrDefault(index) ?? "";
        }

        var pvInfo = new PVInfo { Index = index };
        // Each known label consumes its value token. An unknown label consumes only itself, so its
        // value is read next as a label and ignored unless it matches one.
        for (var i = 2; i < splits.Length;)
        {
            var label = splits[i++];
            switch (label)
            {
                case "時間":  //エンジンの思考時間
                {
                    pvInfo.AnalyzeTime = KifUtil.ParseDuration(ElementAt(i++));
                    break;
                }
                case "エンジン":  //エンジン名
                {
                    pvInfo.EngineName = ElementAt(i++);
                    break;
                }
                case "MultiPV":  //候補手番号
                {
                    if (!int.TryParse(ElementAt(i++), out var multiPV))
                        break;
                    pvInfo.MultiPV = multiPV;
                    break;
                }
                case "深さ":  //探索の深さ
                {
                    var depth = KifUtil.ParseDepth2(ElementAt(i++));
                    if (depth == null)
                        break;
                    pvInfo.Depth = depth.Item1.ToString();
                    pvInfo.SelDepth = depth.Item2.ToString();
                    break;
                }
                case "ノード数":  //ノード数
                {
                    if (!long.TryParse(ElementAt(i++), out var nodes))
                        break;
                    pvInfo.Nodes = nodes;
                    break;
                }
                case "NPS":  //NPS
                {
                    if (!long.TryParse(ElementAt(i++), out var nps))
                        break;
                    pvInfo.Nps = nps;
                    break;
                }
                case "評価値":  //評価値
                {
                    var score = Score.ParseValue(ElementAt(i++), Colour.Black, ScoreBound.Exact);
                    if (score == null)
                        break;
                    pvInfo.Score = score;
                    break;
                }
                case "MATE":  //MATE
                {
                    var score = Score.ParseMate(ElementAt(i++), Colour.Black, ScoreBound.Exact);
                    if (score == null)
                        break;
                    pvInfo.Score = score;
                    break;
                }
                case "読み筋":  //読み筋
                {
                    // The move list takes every remaining token, so it must come last. Setting i
                    // to the end stops the loop.
                    var pvStr = string.Join("", splits.Skip(i));
                    pvInfo.MoveList = ParsePVMoves(board, pvStr).ToList();
                    i = splits.Length;
                    break;
                }
            }
        }
        // Without a score the labelled result is discarded, so Parse falls back to ParseVersion1.
        if (pvInfo.Score == null)
            return null;
        return pvInfo;
    }
    /// <summary>
    /// Lazy iterator: moves are played on the object returned by board.Clone(true). Each later move
    /// is therefore converted against the position left by the earlier ones. Parsing stops without
    /// error at the first move that cannot be parsed, converted, validated or played, so the result
    /// may be only a prefix of the text.
    /// </summary>
    static IEnumerable<Move> ParsePVMoves(Board board, string pvStr)
    {
        if (string.IsNullOrEmpty(pvStr))
            yield break;

        var cloned = board.Clone(true);
        while (pvStr.Length > 0)
        {
            var parsed = string.Empty;
            var litMove = ShogiParser.ParseMove(pvStr, false, ref parsed);
            if (litMove == null)
                break;
            var move = cloned.ConvertMoveFromLiteral(litMove, false);
            if (move == null)
                break;
            if (!move.Validate())
                break;
            var flags = MoveFlags.CheckTurn | MoveFlags.CheckChecked | MoveFlags.AutoRemoveSpecialMove;
            if (!cloned.DoMove(move, flags))
                break;
            yield return move;
            // parsed holds the text consumed by ShogiParser.ParseMove, and dropping that many
            // characters moves on to the next move.
            pvStr = pvStr.Substring(parsed.Length);
        }
    }
}
