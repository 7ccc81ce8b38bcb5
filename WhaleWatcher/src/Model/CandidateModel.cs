/*
 * Stores one candidate-move line's text positions, header, font and colour as change-notifying
 * data-contract properties.
 */
using System.Runtime.Serialization;
using Ragnarok.ObjectModel;

namespace WhaleWatcher.Model;

/// <summary>
/// 候補手1行分の表示設定です。
/// </summary>
[DataContract]
public sealed class CandidateModel : NotifyObject
{
    /// <summary>
    /// 何番目(1から)の候補手の設定かを指定して、黒の既定フォントで初期化します。
    /// </summary>
    public CandidateModel(int ordinal)
    {
        // The setter is private, so in code only this constructor assigns the ordinal.
        Ordinal = ordinal;
        // Each line gets its own FontModel, so editing one line's font leaves the others alone.
        Font = new();
        Color = Color.Black;
    }

    /// <summary>
    /// 何番目(1から)の候補手の設定かを取得します。<see cref="UseSameAsOrdinal"/>はこの番号を指します。
    /// </summary>
    [DataMember]
    public int Ordinal { get => GetValue<int>(); private set => SetValue(value); }

    /// <summary>
    /// 行の文字の上端のY座標を取得または設定します。
    /// </summary>
    [DataMember]
    public int TextPosY { get => GetValue<int>(); set => SetValue(value); }

    /// <summary>
    /// ヘッダのX座標を取得または設定します。
    /// </summary>
    [DataMember]
    public int HeaderPosX { get => GetValue<int>(); set => SetValue(value); }

    /// <summary>
    /// 指し手のX座標を取得または設定します。
    /// </summary>
    [DataMember]
    public int MovePoxX { get => GetValue<int>(); set => SetValue(value); }

    /// <summary>
    /// 勝率のX座標を取得または設定します。
    /// </summary>
    [DataMember]
    public int WinRatePosX { get => GetValue<int>(); set => SetValue(value); }

    /// <summary>
    /// 行の先頭に出す文字列("BEST"など)を取得または設定します。
    /// </summary>
    [DataMember]
    public string? Header { get => GetValue<string>(); set => SetValue(value); }

    /// <summary>
    /// Used only when UseSameAsOrdinal is 0; e.g. a third line with UseSameAsOrdinal 1 draws with
    /// the first line's font and colour instead.
    /// </summary>
    [DataMember]
    public FontModel Font { get => GetValue<FontModel>(); set => SetValue(value); }

    [DataMember]
    public Color Color { get => GetValue<Color>(); set => SetValue(value); }

    /// <summary>
    /// フォントと色を借りる候補手の番号を取得または設定します。0なら自分の設定を使います。
    /// </summary>
    [DataMember]
    public int UseSameAsOrdinal { get => GetValue<int>(); set => SetValue(value); }
}
