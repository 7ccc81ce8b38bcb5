// Stand-in for OpenTK 4 (not available for net48): the WinForms GLControl, here a double-buffered
// UserControl that keeps the designer's context settings; drawing goes through Ragnarok.OpenGL.Renderer.
using System;
using System.Windows.Forms;
using OpenTK.Windowing.Common;

namespace OpenTK.WinForms
{
    /// <summary>
    /// 描画用のコントロールです。描画はダブルバッファされたOnPaintで行います。
    /// </summary>
    public class GLControl : UserControl
    {
        public GLControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Context = new DrawingContext();
        }

        public ContextAPI API { get; set; }
        public Version APIVersion { get; set; } = new Version(3, 3, 0, 0);
        public ContextFlags Flags { get; set; }
        public ContextProfile Profile { get; set; }
        public bool IsEventDriven { get; set; }

        /// <summary>
        /// このコントロールの描画コンテキストを取得します。
        /// </summary>
        public IGraphicsContext Context { get; }

        /// <summary>
        /// このコントロールのコンテキストを今のスレッドの描画先にします。
        /// </summary>
        public void MakeCurrent() => Context.MakeCurrent();

        /// <summary>
        /// System.Drawingの描画はPaintのGraphicsに対して行うので、切り替えるものはありません。
        /// </summary>
        private sealed class DrawingContext : IGraphicsContext
        {
            public void MakeCurrent()
            {
            }
        }
    }
}
