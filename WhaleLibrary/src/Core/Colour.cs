namespace WhaleLibrary.Core;

/// <summary>
/// 先手・後手を表します。
/// </summary>
public enum Colour
{
    /// <summary>
    /// どちらでもありません。
    /// </summary>
    None,
    /// <summary>
    /// 先手
    /// </summary>
    Black,
    /// <summary>
    /// 後手
    /// </summary>
    White,
}

public static class ColourUtil
{
    /// <summary>
    /// 先後を反転します。Noneはそのままです。
    /// </summary>
    public static Colour Flip(this Colour colour)
    {
        switch (colour)
        {
            case Colour.Black: return Colour.White;
            case Colour.White: return Colour.Black;
            default: return colour;
        }
    }
}
