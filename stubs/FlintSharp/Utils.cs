// Stand-in for FlintSharp (a particle library, not available): the settings the program gives it.
// The particles are not rebuilt, so nothing reads these back.
namespace FlintSharp
{
    /// <summary>
    /// パーティクルの画像を読み込むクラスです。
    /// </summary>
    public interface IImageLoader
    {
    }

    /// <summary>
    /// パーティクル全体の設定です。
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// パーティクルを出す画面の大きさを取得または設定します。
        /// </summary>
        public static System.Windows.Size ScreenSize { get; set; }

        /// <summary>
        /// パーティクルの画像を読み込むクラスを取得または設定します。
        /// </summary>
        public static IImageLoader? ImageLoader { get; set; }
    }
}
