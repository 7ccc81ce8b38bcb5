// Stand-in for the Ragnarok library (the maker's own, not available): NotifyCollection.
using System.Collections.ObjectModel;

namespace Ragnarok.ObjectModel
{
    /// <summary>
    /// 要素の追加や削除を通知するコレクションです。
    /// </summary>
    public class NotifyCollection<T> : ObservableCollection<T>
    {
    }
}
