/*
 * A change-notifying rectangle in design-screen coordinates, saved by data contract. Unlike
 * NotifyPoint, it has only the four-value constructor.
 */
using System.Runtime.Serialization;
using Ragnarok.ObjectModel;

namespace WhaleWatcher.Model;

/// <summary>
/// 変更を通知する、1920x1080のデザイン画面での矩形です。
/// </summary>
[DataContract]
public sealed class NotifyRect : NotifyObject
{
    /// <summary>
    /// All four values must be given; there is no empty rectangle to start from.
    /// </summary>
    public NotifyRect(int x, int y, int width, int height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    [DataMember]
    public int X { get => GetValue<int>(); set => SetValue(value); }

    [DataMember]
    public int Y { get => GetValue<int>(); set => SetValue(value); }

    [DataMember]
    public int Width { get => GetValue<int>(); set => SetValue(value); }

    [DataMember]
    public int Height { get => GetValue<int>(); set => SetValue(value); }
}
