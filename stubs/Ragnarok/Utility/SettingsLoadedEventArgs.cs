// Stand-in for the Ragnarok library (the maker's own, not available): SettingsLoadedEventArgs.
using System;

namespace Ragnarok.Utility
{
    /// <summary>
    /// 設定が読み込まれたときに渡されます。
    /// </summary>
    public sealed class SettingsLoadedEventArgs : EventArgs
    {
    }
}
