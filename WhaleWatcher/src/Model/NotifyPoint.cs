/*
 * A change-notifying x/y pair in design-screen coordinates that can be saved by data contract.
 */
using System.Runtime.Serialization;
using Ragnarok.ObjectModel;

namespace WhaleWatcher.Model;

/// <summary>
/// 変更を通知する、1920x1080のデザイン画面での位置です。
/// </summary>
[DataContract]
public sealed class NotifyPoint : NotifyObject
{
    public NotifyPoint()
    {
    }

    public NotifyPoint(int x, int y)
    {
        X = x;
        Y = y;
    }

    [DataMember]
    public int X { get => GetValue<int>(); set => SetValue(value); }

    [DataMember]
    public int Y { get => GetValue<int>(); set => SetValue(value); }
}
