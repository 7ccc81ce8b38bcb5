// Stand-in for the Ragnarok library (the maker's own, not available): ReentrancyLock.
using System;
using System.Threading;

namespace Ragnarok.Utility
{
    /// <summary>
    /// 処理が重なって実行されるのを防ぐためのロックです。待たずに結果を返します。
    /// </summary>
    public sealed class ReentrancyLock
    {
        private int locked;

        /// <summary>
        /// ロックを取ります。すでに取られていれば(同じスレッドでも)nullを返します。
        /// </summary>
        public IDisposable? Lock()
        {
            if (Interlocked.CompareExchange(ref this.locked, 1, 0) != 0)
            {
                return null;
            }
            return new ActionOnDispose(() => Interlocked.Exchange(ref this.locked, 0));
        }
    }
}
