// Stand-in for the Ragnarok library (the maker's own, not available): BindingMode.
namespace Ragnarok.Forms.Bindings
{
    /// <summary>
    /// バインディングで値を伝える向きです。
    /// </summary>
    public enum BindingMode
    {
        /// <summary>
        /// ソースの値をターゲットに伝えます。
        /// </summary>
        OneWay,

        /// <summary>
        /// ソースとターゲットの値を互いに伝えます。
        /// </summary>
        TwoWay,
    }
}
