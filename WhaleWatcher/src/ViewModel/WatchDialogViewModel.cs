using Ragnarok.ObjectModel;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// 観戦ダイアログのViewModel。値は設定(WD_*)のものをそのまま返します。
/// </summary>
public sealed class WatchDialogViewModel : NotifyObject
{
    public WatchDialogViewModel(Settings settings)
    {
        Settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    /// <summary>
    /// 設定
    /// </summary>
    public Settings Settings { get; }

    /// <summary>
    /// 棋譜の取得先(パスかURL)
    /// </summary>
    public string KifuUrl => Settings.WD_KifuUrl;

    /// <summary>
    /// 棋譜の取得間隔(秒)
    /// </summary>
    public int WatchIntervalSeconds => Settings.WD_WatchIntervalSeconds;

    /// <summary>
    /// 棋譜の取得間隔
    /// </summary>
    public TimeSpan WatchInterval => TimeSpan.FromSeconds(WatchIntervalSeconds);

    /// <summary>
    /// 開始時に局面と棋譜を初期化するか
    /// </summary>
    public bool IsInitKifuAtStart => Settings.WD_IsInitKifuAtStart;

    /// <summary>
    /// 本譜の最新局面だけを検討するか
    /// </summary>
    public bool IsAnalyzeLatestOnly => Settings.WD_IsAnalyzeLatestOnly;

    /// <summary>
    /// 対局終了時に観戦モードを終了するか
    /// </summary>
    public bool IsModeAutoEnd => Settings.WD_IsModeAutoEnd;
}
