/*
 * Parses the time and depth strings found in KIF moves and reading lines, returning TimeSpan.Zero
 * or null when the text does not fit.
 */
namespace WhaleLibrary.File.Kif;

using System;
using System.Globalization;

/// <summary>
/// KIF形式の時間や深さの文字列を解析します。
/// </summary>
public static class KifUtil
{
    /// <summary>
    /// "02:05.5"(分:秒)や"00:01:30"(時:分:秒)の形式の時間を解析します。
    /// 解析できない場合はTimeSpan.Zeroを返します。
    /// </summary>
    public static TimeSpan ParseDuration(string text)
    {
        var parts = (text ?? "").Trim().Split(':');
        // Only two parts (minutes:seconds) or three parts (hours:minutes:seconds) are accepted, so
        // a null, a bare number or four parts give zero.
        if (parts.Length < 2 || parts.Length > 3) return TimeSpan.Zero;

        var seconds = 0.0;
        foreach (var part in parts)
        {
            if (!double.TryParse(part.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return TimeSpan.Zero;
            }
            // Each part multiplies the running total by 60 before adding, so 02:05.5 gives 125.5
            // seconds and 00:01:30 gives 90.
            seconds = seconds * 60 + value;
        }
        return TimeSpan.FromSeconds(seconds);
    }

    /// <summary>
    /// "深さ/選択的深さ"の形式の文字列を解析します。解析できない場合はnullを返します。
    /// </summary>
    public static Tuple<int, int>? ParseDepth2(string text)
    {
        var parts = (text ?? "").Split('/');
        // Exactly one slash is required, so 12/20 gives (12, 20), while 12 or 12/20/3 gives null.
        if (parts.Length != 2 ||
            !int.TryParse(parts[0], out var depth) ||
            !int.TryParse(parts[1], out var selDepth))
        {
            return null;
        }
        return Tuple.Create(depth, selDepth);
    }
}
