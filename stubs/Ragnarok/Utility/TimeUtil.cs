// Stand-in for the Ragnarok library (the maker's own, not available): TimeUtil.
using System;

namespace Ragnarok.Utility
{
    /// <summary>
    /// 時刻の便利関数です。
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// UNIX時間(秒)を地方時の日時にします。
        /// </summary>
        public static DateTime UnixTimeToDateTime(double seconds)
        {
            return UnixEpoch.AddSeconds(seconds).ToLocalTime();
        }
    }
}
