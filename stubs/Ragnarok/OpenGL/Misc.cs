// Stand-in for the Ragnarok library's OpenGL layer (the maker's own, not available): the renderer report.
using System;
using System.Text;
using System.Windows.Forms;

namespace Ragnarok.OpenGL
{
    /// <summary>
    /// 描画まわりの補助関数です。
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// 描画環境の情報を文字列で返します。ここでの描画はOpenGLではなくSystem.Drawingで行います。
        /// </summary>
        public static string ShowAnalyze()
        {
            var screen = Screen.PrimaryScreen;
            return new StringBuilder()
                .AppendLine("Renderer: System.Drawing (GDI+) stand-in, no OpenGL context")
                .AppendLine($"OS: {Environment.OSVersion}")
                .AppendLine($"CLR: {Environment.Version}")
                .AppendLine($"Screen: {screen?.Bounds.Width}x{screen?.Bounds.Height}, {screen?.BitsPerPixel} bpp")
                .ToString();
        }
    }
}
