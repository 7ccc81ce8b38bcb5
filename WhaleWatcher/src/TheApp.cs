using WhaleLibrary;
using WhaleLibrary.Usi;
using WhaleWatcher.View;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher;

/// <summary>
/// アプリケーション全体で使うオブジェクトを保持します。
/// </summary>
public static class TheApp
{
    /// <summary>
    /// アプリケーションの設定を取得または設定します。
    /// </summary>
    public static Settings Settings { get; set; } = null!;

    /// <summary>
    /// 配信用画面のデザインを取得または設定します。
    /// </summary>
    public static DesignViewModel? DesignViewModel { get; set; }

    /// <summary>
    /// モードの表示用のモデルを取得または設定します。
    /// </summary>
    public static AppModeViewModel AppModeViewModel { get; set; } = null!;

    /// <summary>
    /// メインウィンドウのタブを取得または設定します。
    /// </summary>
    public static TabControl TabControl { get; set; } = null!;

    /// <summary>
    /// 公開用のビルドかどうかを取得します。デバッグ用のキー操作はデバッグビルドでだけ使えます。
    /// </summary>
#if DEBUG
    public static bool IsPublished => false;
#else
    public static bool IsPublished => true;
#endif

    /// <summary>
    /// メインウィンドウとその盤面、エフェクトを、ライブラリから使えるようにします。
    /// </summary>
    public static void SetMainForm(MainForm form)
    {
        TheWhale.MainWindow = form;
        TheWhale.ShogiElement = form.ShogiElement!;
        TheWhale.EffectManager = form.EffectManager!;
    }

    /// <summary>
    /// 登録されているエンジンの一覧を複製して返します。
    /// </summary>
    public static List<UsiEngineData> CopyEngineDataListAWS()
    {
        var model = TheWhale.EngineListModel;
        using (model.LazyLock())
        {
            return new List<UsiEngineData>(model.EngineDataList);
        }
    }
}
