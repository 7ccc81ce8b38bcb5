// Stand-in for the Ragnarok library (the maker's own, not available): ClickAction, MenuStripEx and ToolStripEx.
using System;
using System.Windows.Forms;

namespace Ragnarok.Forms.Controls
{
    /// <summary>
    /// 非アクティブなウィンドウのメニューやツールバーを最初にクリックしたときの動作です。
    /// </summary>
    public enum ClickAction
    {
        /// <summary>
        /// ウィンドウをアクティブにするだけで、項目はクリックしません。
        /// </summary>
        Activate,

        /// <summary>
        /// ウィンドウをアクティブにし、項目もクリックします。
        /// </summary>
        ActivateAndClick,
    }

    /// <summary>
    /// WM_MOUSEACTIVATEの応答を<see cref="ClickAction"/>に合わせます。
    /// </summary>
    internal static class ClickActionUtil
    {
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_ACTIVATE = 1;
        private const int MA_ACTIVATEANDEAT = 2;

        /// <summary>
        /// 基底クラスがWndProcを処理した後に呼びます。
        /// </summary>
        public static void Apply(ClickAction action, ref Message m)
        {
            if (m.Msg != WM_MOUSEACTIVATE)
            {
                return;
            }
            m.Result = (IntPtr)(action == ClickAction.ActivateAndClick ? MA_ACTIVATE : MA_ACTIVATEANDEAT);
        }
    }

    /// <summary>
    /// 非アクティブ時の最初のクリックの動作を選べるメニューです。
    /// </summary>
    public class MenuStripEx : MenuStrip
    {
        /// <summary>
        /// 非アクティブ時の最初のクリックの動作を取得または設定します。
        /// </summary>
        public ClickAction ClickAction { get; set; } = ClickAction.Activate;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            ClickActionUtil.Apply(ClickAction, ref m);
        }
    }

    /// <summary>
    /// 非アクティブ時の最初のクリックの動作を選べるツールバーです。
    /// </summary>
    public class ToolStripEx : ToolStrip
    {
        /// <summary>
        /// 非アクティブ時の最初のクリックの動作を取得または設定します。
        /// </summary>
        public ClickAction ClickAction { get; set; } = ClickAction.Activate;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            ClickActionUtil.Apply(ClickAction, ref m);
        }
    }
}
