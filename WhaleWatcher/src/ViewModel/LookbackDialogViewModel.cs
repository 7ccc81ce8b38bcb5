namespace WhaleWatcher.ViewModel;

/// <summary>
/// 棋譜解析ダイアログのViewModel
/// </summary>
public sealed class LookbackDialogViewModel : AnalyzeDialogViewModel
{
    public LookbackDialogViewModel(Settings settings) : base(settings)
    {
    }

    /// <summary>
    /// 読み筋の数(検討のMultiPV数と同じ設定)
    /// </summary>
    public int MultiPVCount => Settings.AS_AnalyzeMultiPVCount;

    /// <summary>
    /// 一手ごとの思考時間(秒)
    /// </summary>
    public int ThinkTimeSeconds { get; set; } = 5;

    /// <summary>
    /// 最終手から初手に向かって解析するか
    /// </summary>
    public bool IsTailToHead { get; set; }
}
