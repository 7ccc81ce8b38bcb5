// Stand-in for OpenTK 4 (not available for net48): the OpenTK.Windowing.Common names the program uses.
namespace OpenTK.Windowing.Common
{
    /// <summary>
    /// 描画に使うAPIです。
    /// </summary>
    public enum ContextAPI
    {
        OpenGL,
    }

    /// <summary>
    /// コンテキストを作るときのフラグです。
    /// </summary>
    public enum ContextFlags
    {
        Default = 0,
    }

    /// <summary>
    /// コンテキストのプロファイルです(綴りはOpenTKのもの)。
    /// </summary>
    public enum ContextProfile
    {
        Compatability,
    }

    /// <summary>
    /// 描画コンテキストです。
    /// </summary>
    public interface IGraphicsContext
    {
        /// <summary>
        /// このコンテキストを今のスレッドの描画先にします。
        /// </summary>
        void MakeCurrent();
    }
}
