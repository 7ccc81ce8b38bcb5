// Stand-in for the Ragnarok library (the maker's own, not available): Pointd.
namespace Ragnarok.MathEx
{
    /// <summary>
    /// 実数の2次元座標です。
    /// </summary>
    public struct Pointd
    {
        public Pointd(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public override string ToString() => $"{X},{Y}";
    }
}
