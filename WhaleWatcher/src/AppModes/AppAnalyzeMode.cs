using System;
using System.Collections.Generic;
using Ragnarok.Forms;
using WhaleLibrary;
using WhaleLibrary.Usi;

namespace WhaleWatcher.AppModes
{
  /// <summary>
  /// 検討モードのクラス。
  /// </summary>
  public sealed class AppAnalyzeMode : AppAnalyzeModeBase
  {
    /// <summary>
    /// 検討モードに開始する。<para />
    /// このインスタンスはクラス内で処理される。
    /// </summary>
    /// <param name="engines">検討に参加するエンジン</param>
    public static void GotoAnalyzeMode(IEnumerable<UsiEngine> engines)
    {
      // A null engine list is rejected before the mode is built, so this exception reaches the
      // caller and is not turned into an error dialog.
      if (engines == null)
        throw new ArgumentNullException("engines");
      try
      {
        // If NextMode fails, it disposes the new instance itself, and the catch only reports the
        // error.
        AppMode.NextMode(new AppAnalyzeMode(engines), false);
      }
      catch (Exception ex)
      {
        TheWhale.ShowError(ex, "検討開始に失敗しました。");
      }
    }

    /// <summary>
    /// コンストラクタ。<para />
    /// 初期化に成功したら、このインスタンスの所有権は静的メソッドが持っている AppMode.Current
    /// になり、Dispose を呼び出す必要はなくなる。<para />
    /// ただし、AppMode.NextMode の実行に失敗して所有権をとれなかった場合は
    /// この限りでなく、Dispose でリソースの解放が必要。
    /// </summary>
    private AppAnalyzeMode(IEnumerable<UsiEngine> engines) : base(
      AppModeType.Analyze, engines)
    {
      // Unsubscribed in OnDisposed. Without that, a disposed mode would keep analysing on every
      // node change.
      TheWhale.NodeTree.CurrNodeChanged += OnBoardChanged;
    }

    /// <summary>
    /// アプリケーションモードの処理を終了する。
    /// </summary>
    protected override void OnDisposed(bool disposing)
    {
      if (disposing)
      {
        TheWhale.NodeTree.CurrNodeChanged -= OnBoardChanged;
      }
      base.OnDisposed(disposing);
    }

    /// <summary>
    /// 局面の変更を受けて検討探索を再開する。
    /// </summary>
    private void OnBoardChanged(object sender, EventArgs e)
    {
      StartAnalyze(TheWhale.NodeTree.CurrNode, false);
    }

    /// <summary>
    /// モードの開始時に呼び出される処理。
    /// </summary>
    protected override void OnAnalyzeStarted()
    {
      base.OnAnalyzeStarted();
      // The initial search passes true, while later board changes pass false through
      // OnBoardChanged.
      StartAnalyze(TheWhale.NodeTree.CurrNode, true);
    }
  }
}
