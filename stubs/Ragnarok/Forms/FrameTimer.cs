// Stand-in for the Ragnarok library (the maker's own, not available): FrameTimer and FrameEventArgs.
using System;
using System.Diagnostics;
using System.Threading;

namespace Ragnarok.Forms
{
    /// <summary>
    /// フレームごとのイベントデータです。
    /// </summary>
    public class FrameEventArgs : EventArgs
    {
        public FrameEventArgs(TimeSpan elapsedTime, bool frameSkipped)
        {
            ElapsedTime = elapsedTime;
            FrameSkipped = frameSkipped;
        }

        /// <summary>
        /// 前のフレームからの経過時間を取得します。
        /// </summary>
        public TimeSpan ElapsedTime { get; }

        /// <summary>
        /// このフレームの前に、UIスレッドが間に合わず落としたフレームがあったかどうかを取得します。
        /// </summary>
        public bool FrameSkipped { get; }
    }

    /// <summary>
    /// 指定したフレームレートで、UIスレッドに<see cref="EnterFrame"/>を発行します。
    /// </summary>
    /// <remarks>
    /// 時間は専用のスレッドで計り、イベントは<see cref="FormsUtil"/>を通してUIスレッドで発行します。
    /// 前のフレームの処理が終わっていなければそのフレームは落とし、次のフレームで
    /// <see cref="FrameEventArgs.FrameSkipped"/>を立てます。
    /// </remarks>
    public class FrameTimer
    {
        private readonly TimeSpan period;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private readonly object syncRoot = new object();
        private Thread? thread;
        private ManualResetEvent? stopEvent;
        private TimeSpan prevFrameTime;
        private int pending;
        private int skipped;

        public FrameTimer(double fps)
        {
            if (fps <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(fps));
            }
            this.period = TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond / fps));
        }

        /// <summary>
        /// フレームごとにUIスレッドで呼ばれます。
        /// </summary>
        public event EventHandler<FrameEventArgs>? EnterFrame;

        /// <summary>
        /// タイマーを開始します。
        /// </summary>
        public void Start()
        {
            lock (this.syncRoot)
            {
                if (this.thread != null)
                {
                    return;
                }
                var stop = new ManualResetEvent(false);
                this.stopEvent = stop;
                this.stopwatch.Restart();
                this.prevFrameTime = TimeSpan.Zero;
                this.thread = new Thread(() => Run(stop))
                {
                    IsBackground = true,
                    Name = "FrameTimer",
                };
                this.thread.Start();
            }
        }

        /// <summary>
        /// タイマーを止めます。
        /// </summary>
        public void Stop()
        {
            Thread? th;
            lock (this.syncRoot)
            {
                th = this.thread;
                this.thread = null;
                this.stopEvent?.Set();
                this.stopEvent = null;
            }
            th?.Join();
        }

        private void Run(ManualResetEvent stop)
        {
            long frame = 0;
            while (true)
            {
                frame++;
                var wait = TimeSpan.FromTicks(this.period.Ticks * frame) - this.stopwatch.Elapsed;
                if (wait < -this.period)
                {
                    // 大きく遅れたときはまとめて発行せず、今の時刻から数え直します。
                    frame = this.stopwatch.Elapsed.Ticks / this.period.Ticks;
                    wait = TimeSpan.Zero;
                }
                if (stop.WaitOne(wait < TimeSpan.Zero ? TimeSpan.Zero : wait))
                {
                    return;
                }

                if (Interlocked.CompareExchange(ref this.pending, 1, 0) == 0)
                {
                    FormsUtil.Post(RaiseFrame);
                }
                else
                {
                    Interlocked.Exchange(ref this.skipped, 1);
                }
            }
        }

        private void RaiseFrame()
        {
            try
            {
                if (this.thread is null)
                {
                    // 止めた後に届いたフレームは発行しません。
                    return;
                }
                var now = this.stopwatch.Elapsed;
                var elapsed = now - this.prevFrameTime;
                this.prevFrameTime = now;
                bool frameSkipped = Interlocked.Exchange(ref this.skipped, 0) != 0;
                EnterFrame?.Invoke(this, new FrameEventArgs(elapsed, frameSkipped));
            }
            finally
            {
                Interlocked.Exchange(ref this.pending, 0);
            }
        }
    }
}
