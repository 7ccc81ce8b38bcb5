// Stand-in for the Ragnarok library (the maker's own, not available): FormsUtil.
using System;
using System.Threading;
using System.Windows.Forms;
using Ragnarok.Forms.Input;

namespace Ragnarok.Forms
{
    /// <summary>
    /// UIスレッドでの処理の実行などを行います。
    /// </summary>
    public static class FormsUtil
    {
        private static SynchronizationContext? uiContext;
        private static int uiThreadId = -1;

        /// <summary>
        /// 呼び出したスレッドをUIスレッドとして記録します。起動時にUIスレッドから呼んでください。
        /// </summary>
        public static void Initialize()
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }
            uiContext = SynchronizationContext.Current;
            uiThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// 今のスレッドがUIスレッドかどうかを取得します。未初期化のときはどのスレッドもUIスレッドとみなします。
        /// </summary>
        public static bool IsUIThread =>
            uiContext is null || Thread.CurrentThread.ManagedThreadId == uiThreadId;

        /// <summary>
        /// UIスレッドで処理を行います。UIスレッドからならその場で、ほかのスレッドからなら非同期に実行します。
        /// </summary>
        public static void UIProcess(Action action)
        {
            if (IsUIThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>
        /// コントロールのUIスレッドで処理を行います。
        /// ハンドルがまだ無いときと、そのスレッドからの呼び出しではその場で実行します。
        /// </summary>
        public static void UIProcess(this Control control, Action action)
        {
            if (control.IsDisposed)
            {
                return;
            }
            if (control.IsHandleCreated && control.InvokeRequired)
            {
                control.BeginInvoke((Action)(() => RunSafe(control, action)));
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// コントロールのUIスレッドで、処理を常に非同期に実行します。
        /// </summary>
        public static void UIDispatch(Control control, Action action)
        {
            if (control.IsDisposed)
            {
                return;
            }
            if (control.IsHandleCreated)
            {
                control.BeginInvoke((Action)(() => RunSafe(control, action)));
            }
            else
            {
                Post(() => RunSafe(control, action));
            }
        }

        /// <summary>
        /// バインドされたすべてのコマンドの実行可否を問い合わせ直します。どのスレッドからも呼べます。
        /// </summary>
        public static void InvalidateCommand()
        {
            UIProcess(CommandUtil.RequeryAll);
        }

        /// <summary>
        /// UIスレッドに処理を非同期で送ります。未初期化のときはその場で実行します。
        /// 送った処理の例外はログに残します。
        /// </summary>
        internal static void Post(Action action)
        {
            var context = uiContext;
            if (context is null)
            {
                action();
                return;
            }
            context.Post(_ => Util.SafeCall(action, true), null);
        }

        private static void RunSafe(Control control, Action action)
        {
            if (!control.IsDisposed)
            {
                Util.SafeCall(action, true);
            }
        }
    }
}
