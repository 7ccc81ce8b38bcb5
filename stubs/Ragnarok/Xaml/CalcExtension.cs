// Stand-in for the Ragnarok library (the maker's own, not available): CalcExtension.
namespace Ragnarok.Xaml
{
    /// <summary>
    /// 計算式のマークアップ拡張です。このプログラムは作るだけで(ライブラリの読み込みのため)、
    /// 式の計算には使いません。
    /// </summary>
    public class CalcExtension
    {
    }
}
