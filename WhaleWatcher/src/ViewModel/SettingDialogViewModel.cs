/*
 * Holds a detached copy of settings for the dialog. Every public property declared here is copied
 * from the SettingsBase property with the same name when the view model is created. Apply copies
 * all of them back and saves once. The pairing is found by reflection and by name only. So a
 * setting is added just by declaring a property here whose name and type match one in
 * SettingsBase, and a mismatch fails at construction.
 */
using System.Reflection;
using Ragnarok.ObjectModel;
using WhaleLibrary;
using WhaleLibrary.Effect;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// 設定ダイアログで編集する設定値の写しです。
/// </summary>
/// <remarks>
/// プロパティは同じ名前の<see cref="SettingsBase"/>の設定値の写しで、<see cref="Apply"/>で設定に戻します。
/// </remarks>
public sealed class SettingDialogViewModel : NotifyObject
{
    /// <summary>
    /// Found once for the type; DeclaredOnly keeps NotifyObject's own public properties out of the
    /// copy.
    /// </summary>
    private static readonly PropertyInfo[] properties = typeof(SettingDialogViewModel)
        .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

    private readonly SettingsBase settings = TheWhale.Settings;

    /// <summary>
    /// 今の設定値を写します。
    /// </summary>
    public SettingDialogViewModel()
    {
        foreach (var property in properties)
        {
            // If SettingsBase has no property with this name, GetProperty returns null and this
            // line throws. A type that does not fit makes SetValue throw.
            property.SetValue(this, SettingProperty(property).GetValue(this.settings));
        }
    }

    /// <summary>
    /// 編集した値を設定に反映し、設定ファイルに保存します。
    /// </summary>
    public void Apply()
    {
        foreach (var property in properties)
        {
            // All values are written first and saved once after. If one setter throws, the values
            // already written stay in the settings, and Save is not reached.
            SettingProperty(property).SetValue(this.settings, property.GetValue(this));
        }
        this.settings.Save();
    }

    private static PropertyInfo SettingProperty(PropertyInfo property) =>
        typeof(SettingsBase).GetProperty(property.Name)!;

    #region 棋譜
    /// <summary>
    /// Names must match SettingsBase exactly, including their prefixes, because copying goes by
    /// name.
    /// </summary>
    public bool KI_ShowLastBoardAfterLoadingKifu { get => GetValue<bool>(); set => SetValue(value); }
    public bool KI_IncludeKifuComment { get => GetValue<bool>(); set => SetValue(value); }
    public bool KI_IncludeKifuReport { get => GetValue<bool>(); set => SetValue(value); }
    #endregion

    #region 画像
    public string IM_PieceImageFileName { get => GetValue<string>(); set => SetValue(value); }
    public string IM_BoardImageFileName { get => GetValue<string>(); set => SetValue(value); }
    public string IM_PieceBoxImageFileName { get => GetValue<string>(); set => SetValue(value); }
    public double IM_BoardOpacity { get => GetValue<double>(); set => SetValue(value); }
    #endregion

    #region エフェクト
    public bool EF_UseEffect { get => GetValue<bool>(); set => SetValue(value); }
    /// <summary>
    /// The dialog edits this value one bit at a time through several check boxes.
    /// </summary>
    public EffectFlags EF_EffectFlag { get => GetValue<EffectFlags>(); set => SetValue(value); }
    #endregion

    #region 背景
    public bool BG_UseBackgroundEffect { get => GetValue<bool>(); set => SetValue(value); }
    public BackgroundEffectFlags BG_BackgroundEffectFlag { get => GetValue<BackgroundEffectFlags>(); set => SetValue(value); }
    public Color BG_BackColor { get => GetValue<Color>(); set => SetValue(value); }
    public string BG_WhaleBackgroundImagePath { get => GetValue<string>(); set => SetValue(value); }
    public string BG_BackgroundImagePath { get => GetValue<string>(); set => SetValue(value); }
    public string BG_SpringImagePath { get => GetValue<string>(); set => SetValue(value); }
    public string BG_SummerImagePath { get => GetValue<string>(); set => SetValue(value); }
    public string BG_AutumnImagePath { get => GetValue<string>(); set => SetValue(value); }
    public string BG_WinterImagePath { get => GetValue<string>(); set => SetValue(value); }
    #endregion

    #region 音
    public bool SE_UseSound { get => GetValue<bool>(); set => SetValue(value); }
    public string SE_SoundSetTitle { get => GetValue<string>(); set => SetValue(value); }
    public SoundFlags SE_SoundFlags { get => GetValue<SoundFlags>(); set => SetValue(value); }
    public int SE_SoundVolume { get => GetValue<int>(); set => SetValue(value); }
    #endregion

    #region 自動再生
    public bool AS_UseAutoPlay { get => GetValue<bool>(); set => SetValue(value); }
    public int AP_AutoPlayIntervalMS { get => GetValue<int>(); set => SetValue(value); }
    public int AP_AutoPlayMinimumMoveCount { get => GetValue<int>(); set => SetValue(value); }
    public int AP_AutoPlayMaximumMoveCount { get => GetValue<int>(); set => SetValue(value); }
    public int AP_AutoPlayMoveIntervalMS { get => GetValue<int>(); set => SetValue(value); }
    public int AP_AutoPlayBeginningIntervalMS { get => GetValue<int>(); set => SetValue(value); }
    public int AP_AutoPlayEndingIntervalMS { get => GetValue<int>(); set => SetValue(value); }
    #endregion

    #region 検討
    public int AS_AnalyzeMultiPVCount { get => GetValue<int>(); set => SetValue(value); }
    #endregion
}
