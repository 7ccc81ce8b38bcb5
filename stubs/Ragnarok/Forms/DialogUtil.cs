// Stand-in for the Ragnarok library (the maker's own, not available): DialogUtil.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ragnarok.Forms
{
    /// <summary>
    /// メッセージボックスの表示やダイアログの位置合わせを行います。
    /// </summary>
    public static class DialogUtil
    {
        /// <summary>
        /// 例外の内容を添えてエラーメッセージを表示します。例外はログにも残します。
        /// </summary>
        public static void ShowError(this Exception ex, string message)
        {
            ShowError(null, ex, message);
        }

        /// <summary>
        /// 例外の内容を添えてエラーメッセージを表示します。例外はログにも残します。
        /// </summary>
        public static void ShowError(IWin32Window? owner, Exception ex, string message)
        {
            Log.ErrorException(ex, message);
            ShowBox(owner, message + Environment.NewLine + Environment.NewLine + ex.Message,
                "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// エラーメッセージを表示します。
        /// </summary>
        public static void ShowError(string message)
        {
            ShowError((IWin32Window?)null, message);
        }

        /// <summary>
        /// エラーメッセージを表示します。
        /// </summary>
        public static void ShowError(IWin32Window? owner, string message)
        {
            Log.Error("{0}", message);
            ShowBox(owner, message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        public static DialogResult Show(string message)
        {
            return ShowBox(null, message, "メッセージ", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// タイトルとボタンを指定してメッセージを表示します。
        /// </summary>
        public static DialogResult Show(IWin32Window? owner, string message, string title, MessageBoxButtons buttons)
        {
            return ShowBox(owner, message, title, buttons, MessageBoxIcon.None);
        }

        private static DialogResult ShowBox(IWin32Window? owner, string text, string caption,
                                            MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// フォームがマウスカーソルを中心にして開くようにします。
        /// </summary>
        public static void SetCenterMouse(this Form form)
        {
            var mouse = Cursor.Position;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(mouse.X - form.Width / 2, mouse.Y - form.Height / 2);
        }

        /// <summary>
        /// フォームがその中心のあるディスプレイの作業領域に収まるように位置を直します。
        /// </summary>
        public static void AdjustInDisplay(this Form form)
        {
            var bounds = form.Bounds;
            var center = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            var area = Screen.FromPoint(center).WorkingArea;

            // 右下へはみ出した分を戻してから左上を合わせるので、画面より大きいフォームは左上がそろいます。
            int x = Math.Max(area.Left, Math.Min(bounds.Left, area.Right - bounds.Width));
            int y = Math.Max(area.Top, Math.Min(bounds.Top, area.Bottom - bounds.Height));
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(x, y);
        }

        /// <summary>
        /// フォームが開くときに、オーナーの中心に置かれるようにします。
        /// Show(owner)で開くモードレスのフォームにも効きます。
        /// </summary>
        public static void SetCenterParent(this Form form)
        {
            form.StartPosition = FormStartPosition.Manual;
            EventHandler? handler = null;
            handler = (_, __) =>
            {
                form.Load -= handler;
                var parent = form.Owner;
                if (parent is null)
                {
                    return;
                }
                var pb = parent.Bounds;
                form.Location = new Point(
                    pb.Left + (pb.Width - form.Width) / 2,
                    pb.Top + (pb.Height - form.Height) / 2);
                form.AdjustInDisplay();
            };
            form.Load += handler;
        }
    }
}
