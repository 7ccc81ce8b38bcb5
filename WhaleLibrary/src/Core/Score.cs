/*
 * Holds an engine evaluation, either as a number or as a mate distance, always seen from the side
 * stored in Turn. The parse methods build it from text, and Neg and Absolute change its point of
 * view. Value and WinRate derive numbers from it, and ToString writes the same text that the parse
 * methods accept.
 */
namespace WhaleLibrary.Core;

/// <summary>
/// 評価値の種類です。
/// </summary>
public enum ScoreType
{
    /// <summary>
    /// 数値による評価値
    /// </summary>
    Value,
    /// <summary>
    /// 詰みまでの手数
    /// </summary>
    Mate,
}

/// <summary>
/// 評価値が正確な値か、上限・下限かを表します。
/// </summary>
public enum ScoreBound
{
    Exact,
    Upper,
    Lower,
}

/// <summary>
/// 評価値です。Turnの手番から見た値を持ちます。
/// </summary>
public sealed class Score
{
    /// <summary>
    /// 詰みのときの評価値の大きさです。手数の分だけ小さくなります。
    /// </summary>
    private const int MateValue = 32000;

    public Score()
    {
        Turn = Colour.Black;
    }

    /// <summary>
    /// 評価値を表示するときの名前です。
    /// </summary>
    public string Name { get; set; } = "";
    public Colour Turn { get; private set; }
    public ScoreType ScoreType { get; private set; }
    public ScoreBound Bound { get; private set; }
    /// <summary>
    /// 詰みまでの手数です。0以下は手数が不明であることを示します。
    /// </summary>
    public int Mate { get; private set; }
    /// <summary>
    /// Turnの手番が詰ませる側かどうかです。
    /// </summary>
    public bool IsMateWin { get; private set; }

    /// <summary>
    /// Turnの手番から見た評価値です。詰みの場合は大きな値になります。
    /// </summary>
    public int Value
    {
        get
        {
            if (ScoreType == ScoreType.Value) return value;
            // A mate in 5 for Turn gives 32000 − 5 = 31995, and a losing mate in 5 gives −31995.
            // An unknown length (0) gives ±32000, so shorter wins score higher.
            var abs = MateValue - Math.Max(Mate, 0);
            return IsMateWin ? abs : -abs;
        }
    }
    private int value;

    /// <summary>
    /// 評価値から計算した、Turnの手番の勝率(%)です。
    /// </summary>
    public double WinRate
    {
        get
        {
            if (ScoreType == ScoreType.Mate) return IsMateWin ? 100.0 : 0.0;
            // A logistic curve over the raw value: 0 gives 50%, 600 gives about 73.1% and −600
            // about 26.9%.
            return 100.0 / (1.0 + Math.Exp(-value / 600.0));
        }
    }

    /// <summary>
    /// 先手から見た評価値を新しく作ります。
    /// </summary>
    public Score Absolute
    {
        get
        {
            // The score is cloned before Neg so that the original keeps its own point of view.
            var score = Clone();
            if (score.Turn == Colour.White) score.Neg();
            return score;
        }
    }

    public static Score CreateValue(Colour turn, int value = 0)
    {
        return new Score { Turn = turn, value = value };
    }

    /// <summary>
    /// 評価値の文字列を解析します。失敗したときはnullを返します。
    /// </summary>
    public static Score? ParseValue(string text, Colour turn, ScoreBound bound)
    {
        // Surrounding whitespace is ignored; null, empty or non-integer text yields null.
        if (!int.TryParse(text?.Trim(), out var value)) return null;
        return new Score { Turn = turn, value = value, Bound = bound };
    }

    /// <summary>
    /// 詰み手数の文字列("+5"、"-3"、"+"など)を解析します。
    /// 正の値はturnの手番が詰ませることを示します。失敗したときはnullを返します。
    /// </summary>
    public static Score? ParseMate(string text, Colour turn, ScoreBound bound)
    {
        text = text?.Trim() ?? "";
        bool isWin;
        int mate = 0;
        // A bare sign means a mate of unknown length, stored as Mate 0.
        if (text == "+" || text == "-")
        {
            isWin = text == "+";
        }
        else if (int.TryParse(text, out mate))
        {
            // A zero takes its side from its written sign, because "-0" parses to 0: "0" and "+0"
            // are wins and "-0" is a loss. "-3" gives a loss with Mate 3.
            isWin = mate > 0 || (mate == 0 && !text.StartsWith("-"));
            mate = Math.Abs(mate);
        }
        else
        {
            return null;
        }

        return new Score
        {
            Turn = turn,
            ScoreType = ScoreType.Mate,
            Bound = bound,
            Mate = mate,
            IsMateWin = isWin,
        };
    }

    /// <summary>
    /// 反対側の手番から見た評価値にします。
    /// </summary>
    public void Neg()
    {
        // Every part of the view flips together, including the bound, because an upper bound for
        // one side is a lower bound for the other.
        Turn = Turn.Flip();
        value = -value;
        IsMateWin = !IsMateWin;
        Bound = Bound == ScoreBound.Upper ? ScoreBound.Lower :
            Bound == ScoreBound.Lower ? ScoreBound.Upper : Bound;
    }

    public Score Clone()
    {
        // All members are value types or a string, so the shallow copy shares nothing that Neg
        // changes.
        return (Score)MemberwiseClone();
    }

    /// <summary>
    /// ParseValue、ParseMateで読み戻せる形式の文字列にします。
    /// </summary>
    public override string ToString()
    {
        if (ScoreType == ScoreType.Value) return value.ToString();
        var sign = IsMateWin ? "+" : "-";
        // A mate of unknown length prints as a bare sign, which ParseMate reads back as Mate 0.
        return Mate > 0 ? sign + Mate : sign;
    }
}
