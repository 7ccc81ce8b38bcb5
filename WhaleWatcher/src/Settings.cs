/*
 * Declares the app's persisted settings on top of SettingsBase, grouped by prefix: AS_ for the
 * main window, CD_ for the CSA connect dialog, GM_ for game mode and WD_ for the watch dialog.
 * Each property reads and writes SettingsBase storage through a string key equal to its own name.
 * Simple values take defaults from DefaultValue attributes, while object-valued ones are created
 * after loading.
 */
using System.ComponentModel;
using Ragnarok.Utility;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Usi;
using WhaleWatcher.Model;

namespace WhaleWatcher;

/// <summary>
/// Whale Watcher の設定です。実行ファイルと同じ場所の settings.config に保存します。
/// </summary>
[Serializable]
public class Settings : SettingsBase
{
    public Settings()
    {
        FileName = "settings.config";
    }

    /// <summary>
    /// オブジェクトの値は既定値を属性に書けないので、読み込み後に無ければ作ります。
    /// </summary>
    protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
    {
        // Base runs first, so loaded values are in place before missing ones are filled.
        base.OnSettingsLoaded(sender, e);

        // ??= fills only an entry still null after loading, so saved data is never overwritten.
        // Both connection entries start with the same host and port.
        CD_CsaConnectData ??= new CsaConnectData { Host = "127.0.0.1", Port = "4081" };
        CD_FloodgateConnectData ??= new CsaConnectData { Host = "127.0.0.1", Port = "4081" };
        // Both sides default to 10 minutes with 30 seconds of byoyomi.
        GM_TimeData ??= new UsiTimeData { AllotedTime = TimeSpan.FromMinutes(10), ByoyomiTime = TimeSpan.FromSeconds(30) };
        GM_TimeData2 ??= new UsiTimeData { AllotedTime = TimeSpan.FromMinutes(10), ByoyomiTime = TimeSpan.FromSeconds(30) };
        // The starting board defaults to the no-handicap position.
        GM_StartBoard ??= new UsiStartBoardData { UseBoardType = true, BoardType = BoardType.NoHandicap };
    }

    #region AppSettings

    [DefaultValue(false)]
    public bool AS_MainFormMaximized
    {
        // The key string, not the property name, identifies the stored value, so renaming one
        // without the other stops saved data from loading.
        get { return GetValue<bool>("AS_MainFormMaximized"); }
        set { SetValue("AS_MainFormMaximized", value); }
    }

    /// <summary>
    /// 盤面と下の欄の境界の位置です。
    /// </summary>
    [DefaultValue(564)]
    public int AS_MainFormBoardHeight
    {
        get { return GetValue<int>("AS_MainFormBoardHeight"); }
        set { SetValue("AS_MainFormBoardHeight", value); }
    }

    public Point AS_MainFormLocation
    {
        get { return GetValue<Point>("AS_MainFormLocation"); }
        set { SetValue("AS_MainFormLocation", value); }
    }

    /// <summary>
    /// 空のときは保存されていないので、デザイナの大きさのままにします。
    /// </summary>
    public Size AS_MainFormSize
    {
        get { return GetValue<Size>("AS_MainFormSize"); }
        set { SetValue("AS_MainFormSize", value); }
    }

    #endregion

    #region CsaDialog

    /// <summary>
    /// No DefaultValue; OnSettingsLoaded creates this when it is absent.
    /// </summary>
    public CsaConnectData CD_CsaConnectData
    {
        get { return GetValue<CsaConnectData>("CD_CsaConnectData"); }
        set { SetValue("CD_CsaConnectData", value); }
    }

    public CsaConnectData CD_FloodgateConnectData
    {
        get { return GetValue<CsaConnectData>("CD_FloodgateConnectData"); }
        set { SetValue("CD_FloodgateConnectData", value); }
    }

    [DefaultValue(false)]
    public bool CD_IsSuccessive
    {
        get { return GetValue<bool>("CD_IsSuccessive"); }
        set { SetValue("CD_IsSuccessive", value); }
    }

    [DefaultValue(true)]
    public bool CD_IsShowGameOverMessage
    {
        // Kept apart from GM_IsShowGameOverMessage, so the CSA dialog and game mode each keep
        // their own choice.
        get { return GetValue<bool>("CD_IsShowGameOverMessage"); }
        set { SetValue("CD_IsShowGameOverMessage", value); }
    }

    #endregion

    #region GameMode

    /// <summary>
    /// 先手の持ち時間です。<see cref="GM_UseTimeData2"/>がfalseなら後手も使います。
    /// </summary>
    public UsiTimeData GM_TimeData
    {
        get { return GetValue<UsiTimeData>("GM_TimeData"); }
        set { SetValue("GM_TimeData", value); }
    }

    /// <summary>
    /// 後手の持ち時間です。
    /// </summary>
    public UsiTimeData GM_TimeData2
    {
        get { return GetValue<UsiTimeData>("GM_TimeData2"); }
        set { SetValue("GM_TimeData2", value); }
    }

    [DefaultValue(false)]
    public bool GM_UseTimeData2
    {
        get { return GetValue<bool>("GM_UseTimeData2"); }
        set { SetValue("GM_UseTimeData2", value); }
    }

    public UsiStartBoardData GM_StartBoard
    {
        get { return GetValue<UsiStartBoardData>("GM_StartBoard"); }
        set { SetValue("GM_StartBoard", value); }
    }

    [DefaultValue(true)]
    public bool GM_IsPlayerTimeoutAsLose
    {
        // Player and computer timeouts are set separately; both default to losing on time.
        get { return GetValue<bool>("GM_IsPlayerTimeoutAsLose"); }
        set { SetValue("GM_IsPlayerTimeoutAsLose", value); }
    }

    [DefaultValue(true)]
    public bool GM_IsComputerTimeoutAsLose
    {
        get { return GetValue<bool>("GM_IsComputerTimeoutAsLose"); }
        set { SetValue("GM_IsComputerTimeoutAsLose", value); }
    }

    [DefaultValue(true)]
    public bool GM_IsShowGameOverMessage
    {
        get { return GetValue<bool>("GM_IsShowGameOverMessage"); }
        set { SetValue("GM_IsShowGameOverMessage", value); }
    }

    #endregion

    #region WatchDialog

    /// <summary>
    /// (0,0)のときは保存されていないので、ダイアログの既定の位置に開きます。
    /// </summary>
    public Point WD_DialogPosition
    {
        get { return GetValue<Point>("WD_DialogPosition"); }
        set { SetValue("WD_DialogPosition", value); }
    }

    [DefaultValue("")]
    public string WD_KifuUrl
    {
        get { return GetValue<string>("WD_KifuUrl"); }
        set { SetValue("WD_KifuUrl", value); }
    }

    /// <summary>
    /// 中継棋譜一覧(JSON)の取得先です。
    /// </summary>
    [DefaultValue("")]
    public string WD_LiveKifuListUrl
    {
        get { return GetValue<string>("WD_LiveKifuListUrl"); }
        set { SetValue("WD_LiveKifuListUrl", value); }
    }

    [DefaultValue(30)]
    public int WD_WatchIntervalSeconds
    {
        // A whole number of seconds, 30 by default.
        get { return GetValue<int>("WD_WatchIntervalSeconds"); }
        set { SetValue("WD_WatchIntervalSeconds", value); }
    }

    [DefaultValue(true)]
    public bool WD_IsInitKifuAtStart
    {
        get { return GetValue<bool>("WD_IsInitKifuAtStart"); }
        set { SetValue("WD_IsInitKifuAtStart", value); }
    }

    [DefaultValue(true)]
    public bool WD_IsAnalyzeLatestOnly
    {
        get { return GetValue<bool>("WD_IsAnalyzeLatestOnly"); }
        set { SetValue("WD_IsAnalyzeLatestOnly", value); }
    }

    [DefaultValue(false)]
    public bool WD_IsModeAutoEnd
    {
        get { return GetValue<bool>("WD_IsModeAutoEnd"); }
        set { SetValue("WD_IsModeAutoEnd", value); }
    }

    /// <summary>
    /// 検討エンジンの欄ごとに選んだエンジンです。Guid.Emptyは「なし」です。
    /// </summary>
    public Guid WD_SelectedEngineId1
    {
        // Each id pairs with the name of the same number, e.g. WD_SelectedEngineId2 with
        // WD_SelectedEngineName2.
        get { return GetValue<Guid>("WD_SelectedEngineId1"); }
        set { SetValue("WD_SelectedEngineId1", value); }
    }

    public Guid WD_SelectedEngineId2
    {
        get { return GetValue<Guid>("WD_SelectedEngineId2"); }
        set { SetValue("WD_SelectedEngineId2", value); }
    }

    public Guid WD_SelectedEngineId3
    {
        get { return GetValue<Guid>("WD_SelectedEngineId3"); }
        set { SetValue("WD_SelectedEngineId3", value); }
    }

    public Guid WD_SelectedEngineId4
    {
        get { return GetValue<Guid>("WD_SelectedEngineId4"); }
        set { SetValue("WD_SelectedEngineId4", value); }
    }

    [DefaultValue("")]
    public string WD_SelectedEngineName1
    {
        // Names default to empty; ids have no DefaultValue attribute.
        get { return GetValue<string>("WD_SelectedEngineName1"); }
        set { SetValue("WD_SelectedEngineName1", value); }
    }

    [DefaultValue("")]
    public string WD_SelectedEngineName2
    {
        get { return GetValue<string>("WD_SelectedEngineName2"); }
        set { SetValue("WD_SelectedEngineName2", value); }
    }

    [DefaultValue("")]
    public string WD_SelectedEngineName3
    {
        get { return GetValue<string>("WD_SelectedEngineName3"); }
        set { SetValue("WD_SelectedEngineName3", value); }
    }

    /// <summary>
    /// Last of the four slots; another slot needs its own id and name properties with matching
    /// keys.
    /// </summary>
    [DefaultValue("")]
    public string WD_SelectedEngineName4
    {
        get { return GetValue<string>("WD_SelectedEngineName4"); }
        set { SetValue("WD_SelectedEngineName4", value); }
    }

    #endregion
}
