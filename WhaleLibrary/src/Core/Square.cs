/*
 * Names the 81 board squares by the two-digit value file × 10 + rank, so SQ76 is file 7, rank 6.
 * SquareUtil builds a square from a file and rank and splits one back with division and remainder.
 * Any value whose digits fall outside 1–9, including Empty (0), reads as no square.
 */
namespace WhaleLibrary.Core;

/// <summary>
/// 盤上の升目です。値は筋×10＋段で、Emptyは升目がないことを表します。
/// </summary>
public enum Square
{
    Empty = 0,
    SQ11 = 11,
    SQ12 = 12,
    SQ13 = 13,
    SQ14 = 14,
    SQ15 = 15,
    SQ16 = 16,
    SQ17 = 17,
    SQ18 = 18,
    SQ19 = 19,
    SQ21 = 21,
    SQ22 = 22,
    SQ23 = 23,
    SQ24 = 24,
    SQ25 = 25,
    SQ26 = 26,
    SQ27 = 27,
    SQ28 = 28,
    SQ29 = 29,
    SQ31 = 31,
    SQ32 = 32,
    SQ33 = 33,
    SQ34 = 34,
    SQ35 = 35,
    SQ36 = 36,
    SQ37 = 37,
    SQ38 = 38,
    SQ39 = 39,
    SQ41 = 41,
    SQ42 = 42,
    SQ43 = 43,
    SQ44 = 44,
    SQ45 = 45,
    SQ46 = 46,
    SQ47 = 47,
    SQ48 = 48,
    SQ49 = 49,
    SQ51 = 51,
    SQ52 = 52,
    SQ53 = 53,
    SQ54 = 54,
    SQ55 = 55,
    SQ56 = 56,
    SQ57 = 57,
    SQ58 = 58,
    SQ59 = 59,
    SQ61 = 61,
    SQ62 = 62,
    SQ63 = 63,
    SQ64 = 64,
    SQ65 = 65,
    SQ66 = 66,
    SQ67 = 67,
    SQ68 = 68,
    SQ69 = 69,
    SQ71 = 71,
    SQ72 = 72,
    SQ73 = 73,
    SQ74 = 74,
    SQ75 = 75,
    SQ76 = 76,
    SQ77 = 77,
    SQ78 = 78,
    SQ79 = 79,
    SQ81 = 81,
    SQ82 = 82,
    SQ83 = 83,
    SQ84 = 84,
    SQ85 = 85,
    SQ86 = 86,
    SQ87 = 87,
    SQ88 = 88,
    SQ89 = 89,
    SQ91 = 91,
    SQ92 = 92,
    SQ93 = 93,
    SQ94 = 94,
    SQ95 = 95,
    SQ96 = 96,
    SQ97 = 97,
    SQ98 = 98,
    SQ99 = 99,
}

public static class SquareUtil
{
    /// <summary>
    /// 筋と段が盤上にあるか調べます。
    /// </summary>
    public static bool Validate(int file, int rank)
    {
        return 1 <= file && file <= 9 && 1 <= rank && rank <= 9;
    }

    /// <summary>
    /// 筋と段から升目を作ります。盤外ならEmptyです。
    /// </summary>
    public static Square Create(int file, int rank)
    {
        // Out-of-range input returns Empty instead of a value such as 101; for example, Create(10,
        // 1) is Empty.
        return Validate(file, rank) ? (Square)(file * 10 + rank) : Square.Empty;
    }

    /// <summary>
    /// 升目がないかどうかを返します。
    /// </summary>
    public static bool IsEmpty(this Square square)
    {
        // Empty (0) gives file 0 and fails, and so does a value such as 10, whose rank is 0.
        return !Validate(GetFile(square), GetRank(square));
    }

    /// <summary>
    /// 筋(1～9)を返します。
    /// </summary>
    public static int GetFile(this Square square)
    {
        // Integer division keeps the tens digit: SQ76 gives 7.
        return (int)square / 10;
    }

    /// <summary>
    /// 段(1～9)を返します。
    /// </summary>
    public static int GetRank(this Square square)
    {
        // The remainder keeps the units digit: SQ76 gives 6.
        return (int)square % 10;
    }
}
