/*
 * Describes a font by family name, size and style as change-notifying data-contract properties.
 */
using System.Runtime.Serialization;
using Ragnarok.ObjectModel;

namespace WhaleWatcher.Model;

/// <summary>
/// デザインで文字を描くときのフォントの設定です。
/// </summary>
[DataContract]
public sealed class FontModel : NotifyObject
{
    /// <summary>
    /// 候補手の既定と同じフォントで初期化します。
    /// </summary>
    public FontModel()
    {
        // Defaults to a fixed family name at size 34; FontStyle stays at its enum default,
        // Regular.
        FontFamilyName = "ＭＳ ゴシック";
        FontSize = 34;
    }

    /// <summary>
    /// フォント名を取得または設定します。
    /// </summary>
    [DataMember]
    public string FontFamilyName { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// 1920x1080のデザイン画面でのフォントの大きさ(ポイント)を取得または設定します。
    /// </summary>
    [DataMember]
    public float FontSize { get => GetValue<float>(); set => SetValue(value); }

    /// <summary>
    /// 太字や斜体などのスタイルを取得または設定します。
    /// </summary>
    [DataMember]
    public FontStyle FontStyle { get => GetValue<FontStyle>(); set => SetValue(value); }
}
