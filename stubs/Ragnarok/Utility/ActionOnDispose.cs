// Stand-in for the Ragnarok library (the maker's own, not available): ActionOnDispose.
using System;
using System.Threading;

namespace Ragnarok.Utility
{
    /// <summary>
    /// Dispose時に指定した処理を一度だけ行います。
    /// </summary>
    public sealed class ActionOnDispose : IDisposable
    {
        private Action? action;

        public ActionOnDispose(Action action)
        {
            this.action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref this.action, null)?.Invoke();
        }
    }
}
