/*
 * Builds the engine choices for the analysis dialog and keeps the shared settings object.
 * EngineDataList holds the entries from TheApp.CopyEngineDataListAWS, and EngineDataListWithNone
 * is a second list with the same entries plus a "none" entry from UsiEngineData.CreateNull at
 * index 0.
 */
using Ragnarok.ObjectModel;
using System.Collections.Generic;
using WhaleLibrary.Usi;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// 数値解析ダイアログのViewModel
/// </summary>
public class AnalyzeDialogViewModel : NotifyObject
{
    /// <summary>
    /// 設定
    /// </summary>
    public Settings Settings { get; private set; }

    /// <summary>
    /// エンジンのリスト
    /// </summary>
    public List<UsiEngineData> EngineDataList { get; private set; }

    /// <summary>
    /// エンジンのリスト (未選択あり)
    /// </summary>
    public List<UsiEngineData> EngineDataListWithNone { get; private set; }

    public AnalyzeDialogViewModel(Settings settings)
    {
        EngineDataList = TheApp.CopyEngineDataListAWS();
        // A new List is built from EngineDataList so the insert below changes only this list.
        // EngineDataList stays free of the null entry.
        EngineDataListWithNone = new List<UsiEngineData>(EngineDataList);
        EngineDataListWithNone.Insert(0, UsiEngineData.CreateNull());

        Settings = settings;

        this.AddDependModel(settings);
    }

}
