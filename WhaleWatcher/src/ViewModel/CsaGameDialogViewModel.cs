/*
 * Backs the CSA game settings dialog. Host, port, login name and password read and write the given
 * CsaConnectData directly, while the successive-game and game-over-message flags read and write
 * Settings. The engine list gets a player entry at index 0 so a human can be chosen in place of an
 * engine. ValidateServerPort checks the port text before it is used.
 */
using Ragnarok.ObjectModel;
using System.Collections.Generic;
using WhaleLibrary.Usi;
using WhaleWatcher.Model;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// CSA対局の設定ダイアログのViewModel
/// </summary>
public class CsaGameDialogViewModel : NotifyObject
{
    /// <summary>
    /// エンジンのリスト
    /// </summary>
    public List<UsiEngineData> EngineDataList { get; private set; }

    /// <summary>
    /// 設定
    /// </summary>
    public Settings Settings { get; private set; }

    /// <summary>
    /// The constructor stores the caller's object itself, so every edit made through the properties
    /// below lands in it at once.
    /// </summary>
    public CsaConnectData ConnectData { get; private set; }

    /// <summary>
    /// サーバーアドレス
    /// </summary>
    public string ServerAddress
    {
        get { return ConnectData.Host; }
        set { ConnectData.Host = value; }
    }

    /// <summary>
    /// サーバーポート
    /// </summary>
    public string ServerPortString
    {
        // The port is kept as text, so any input can be held. ValidateServerPort decides whether
        // it is usable.
        get { return ConnectData.Port; }
        set { ConnectData.Port = value; }
    }

    /// <summary>
    /// ログイン名
    /// </summary>
    public string LoginName
    {
        get { return ConnectData.LoginName; }
        set { ConnectData.LoginName = value; }
    }

    /// <summary>
    /// パスワード
    /// </summary>
    public string Password
    {
        get { return ConnectData.Password; }
        set { ConnectData.Password = value; }
    }

    /// <summary>
    /// 連続対局かどうか
    /// </summary>
    [DependOn(typeof(Settings), nameof(Settings.CD_IsSuccessive))]
    public bool IsSuccessive
    {
        get { return Settings.CD_IsSuccessive; }
        set { Settings.CD_IsSuccessive = value; }
    }

    /// <summary>
    /// 終局時にメッセージボックスを出して通知するかどうか
    /// </summary>
    [DependOn(typeof(Settings), nameof(Settings.CD_IsShowGameOverMessage))]
    public bool IsShowGameOverMessage
    {
        get { return Settings.CD_IsShowGameOverMessage; }
        set { Settings.CD_IsShowGameOverMessage = value; }
    }

    public CsaGameDialogViewModel(Settings settings, CsaConnectData connectData)
    {
        Settings = settings;
        ConnectData = connectData;

        EngineDataList = TheApp.CopyEngineDataListAWS();
        // Inserting at index 0 makes the player entry the first choice, ahead of every engine.
        EngineDataList.Insert(0, UsiEngineData.CreatePlayer());

        this.AddDependModel(Settings);
    }

    /// <summary>
    /// サーバーのポートの検証を行う
    /// </summary>
    /// <returns>ポートが整数として解釈できればtrue</returns>
    public bool ValidateServerPort()
    {
        string port = ServerPortString;

        // A null or empty port fails before parsing.
        if (string.IsNullOrEmpty(port))
            return false;

        // Only checks that the text parses as an int, and the parsed value is discarded. For
        // example, "4081" gives true and "40a1" gives false.
        if (int.TryParse(port, out _))
            return true;

        return false;
    }
}
