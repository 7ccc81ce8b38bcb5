/*
 * Holds the choices of the game dialog: the player list with the human player first, the selected
 * black and white entries, and, after StartEngines, the two running engines.
 */
using System.Collections.Generic;
using WhaleLibrary.Usi;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// 対局ダイアログのViewModel
/// </summary>
public sealed class NormalGameDialogViewModel
{
    /// <summary>
    /// 設定
    /// </summary>
    public Settings Settings { get; }

    /// <summary>
    /// trueなら指定局面(GM_StartBoard.BoardType)から、falseなら現局面から対局します。
    /// </summary>
    public bool UseBoardType { get; }

    /// <summary>
    /// 対局者のリスト。先頭は「あなた」です。
    /// </summary>
    public List<UsiEngineData> EngineDataList { get; }

    /// <summary>
    /// 先手・後手に選ばれた対局者
    /// </summary>
    public UsiEngineData BlackEngineData { get; set; }
    public UsiEngineData WhiteEngineData { get; set; }

    /// <summary>
    /// 起動した先手・後手のエンジン
    /// </summary>
    public UsiEngine? BlackEngine { get; private set; }
    public UsiEngine? WhiteEngine { get; private set; }

    public NormalGameDialogViewModel(Settings settings, bool useBoardType)
    {
        Settings = settings;
        UseBoardType = useBoardType;

        // The player entry is inserted at index 0. With no engines, both sides default to the
        // player; otherwise white defaults to the first engine.
        EngineDataList = TheApp.CopyEngineDataListAWS();
        EngineDataList.Insert(0, UsiEngineData.CreatePlayer());
        BlackEngineData = EngineDataList[0];
        WhiteEngineData = EngineDataList[EngineDataList.Count > 1 ? 1 : 0];
    }

    /// <summary>
    /// 開始局面の種類を設定に書き、先手・後手のエンジンを起動します。
    /// 後手の起動に失敗したときは、先手のエンジンも止めます。
    /// </summary>
    public void StartEngines()
    {
        // Written before any engine starts, so it stays in the settings even if starting fails.
        Settings.GM_StartBoard.UseBoardType = UseBoardType;
        BlackEngine = UsiEngineHolder.Create(BlackEngineData, "先手");
        try
        {
            WhiteEngine = UsiEngineHolder.Create(WhiteEngineData, "後手");
        }
        catch
        {
            BlackEngine.Dispose();
            BlackEngine = null;
            throw;
        }
    }
}
