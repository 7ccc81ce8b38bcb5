/*
 * Lists the predefined starting positions and builds a Board for one; only the even game exists,
 * and any other value throws ArgumentOutOfRangeException.
 */
using Ragnarok.Utility;

namespace WhaleLibrary.Core;

/// <summary>
/// 既定の開始局面の種類です。
/// </summary>
public enum BoardType
{
    /// <summary>
    /// 平手
    /// </summary>
    [Label("平手")]
    NoHandicap,
}

public static class BoardTypeUtil
{
    /// <summary>
    /// 開始局面の種類から局面を作ります。
    /// </summary>
    public static Board ToBoard(this BoardType type)
    {
        switch (type)
        {
            case BoardType.NoHandicap: return new Board();
            default: throw new ArgumentOutOfRangeException(nameof(type));
        }
    }
}
