/*
 * Defines the application's menu commands as static ICommand fields, each a RelayCommand that
 * pairs an execute handler with an optional CanExecute check. Most checks go through
 * CanExecuteCommandBase, which starts from false and lets AppMode.Current decide through
 * QueryCommand, so those commands follow whatever the active mode allows. The dialog handlers show
 * a modal dialog owned by the main window, placed near the mouse and kept on screen. On OK they
 * pass the chosen engines and settings to a mode entry point or AppMode.NextMode. Other handlers
 * forward to the current mode, and errors are caught and shown with DialogUtil.ShowError.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ragnarok;
using Ragnarok.Extra;
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleLibrary.Model;
using WhaleLibrary.ViewModel;
using WhaleWatcher.AppModes;
using WhaleWatcher.Model;
using WhaleWatcher.View;
using WhaleWatcher.View.Dialog;
using WhaleWatcher.ViewModel;

namespace WhaleWatcher.Command
{
  /// <summary>
  /// アプリケーションコマンドのクラス。
  /// </summary>
  public static class Commands
  {
    /// <summary>
    /// Whale Watcher設定ウィンドウを開くコマンド。
    /// </summary>
    public static readonly ICommand OpenDesignForm =
      new RelayCommand(ExecuteOpenDesignForm);
    /// <summary>
    /// The design form is shown modelessly, so it is not wrapped in using: disposing it right after
    /// Show would close it at once.
    /// </summary>
    private static void ExecuteOpenDesignForm(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // The form edits the shared DesignViewModel held by TheApp, not a copy made here.
        DesignViewModel designViewModel = TheApp.DesignViewModel;
        DesignForm form = new DesignForm();
        form.SetDesignViewModel(designViewModel);
        form.Show();
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "設定ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// デザイン設定ダイアログを開くコマンド。
    /// </summary>
    public static readonly ICommand OpenDesignSettingDialog =
      new RelayCommand(ExecuteOpenDesignSettingDialog);
    /// <summary>
    /// No CanExecute predicate is given, so this command is not gated by the current mode.
    /// </summary>
    private static void ExecuteOpenDesignSettingDialog(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // A form shown with ShowDialog is not disposed when it closes, so the using block releases
        // it once ShowDialog returns.
        using (DesignSettingDialog dialog = new DesignSettingDialog(TheApp.DesignViewModel))
        {
          dialog.ShowDialog();
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "デザイン設定ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// デザイン設定ファイルの読み込みコマンド。
    /// </summary>
    public static readonly ICommand LoadDesignFile =
      new RelayCommand(ExecuteLoadDesignFile);
    private static void ExecuteLoadDesignFile(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // Multiselect is false, so FileName holds the single chosen path. DereferenceLinks false
        // returns a shortcut file's own path instead of its target.
        using (OpenFileDialog dlg = new OpenFileDialog()
        {
          DefaultExt = ".xml",
          Title = "デザイン設定ファイルの選択",
          Multiselect = false,
          RestoreDirectory = false,
          Filter = "Xml Files(*.xml)|*.xml|All files (*.*)|*.*",
          FilterIndex = 0,
          DereferenceLinks = false,
        })
        {
          // Cancel or close leaves the current design untouched; only OK reaches Load.
          if (dlg.ShowDialog() != DialogResult.OK)
            return;
          // Any exception from Load, such as an unreadable file, is caught below and reported
          // instead of crashing the command.
          TheApp.DesignViewModel.Load(dlg.FileName);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "デザインファイルの読み込みに失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// デザイン設定ファイルの保存コマンド。
    /// </summary>
    public static readonly ICommand SaveDesignFile =
      new RelayCommand(ExecuteSaveDesignFile);
    private static void ExecuteSaveDesignFile(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // Uses the same filter and link settings as the load dialog, so both default to .xml
        // files.
        using (SaveFileDialog dlg = new SaveFileDialog()
        {
          DefaultExt = ".xml",
          Title = "デザイン設定ファイルの選択",
          RestoreDirectory = false,
          Filter = "Xml Files(*.xml)|*.xml|All files (*.*)|*.*",
          FilterIndex = 0,
          DereferenceLinks = false,
        })
        {
          if (dlg.ShowDialog() != DialogResult.OK)
            return;
          // Writes the shared design view model to the chosen path; failures go to the catch
          // below.
          TheApp.DesignViewModel.Save(dlg.FileName);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "デザインファイルの保存に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 設定ダイアログを開くコマンド。
    /// </summary>
    public static readonly ICommand OpenSettingDialog =
      new RelayCommand(ExecuteOpenSettingDialog, CanExecuteCommandBase);
    private static void ExecuteOpenSettingDialog(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // A fresh SettingDialogViewModel is built for each opening, so nothing is carried over
        // from a previous dialog instance.
        using (SettingDialog dialog = new SettingDialog(new SettingDialogViewModel()))
        {
          // The dialog is first placed at the mouse, then AdjustInDisplay runs second so its
          // adjustment applies to that mouse-based position.
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          // Passing the main window as owner keeps the modal dialog tied to it.
          dialog.ShowDialog(TheWhale.MainWindow);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "設定ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 対局モードへの遷移を実行するコマンド。
    /// </summary>
    public static readonly ICommand GameCommand =
      new RelayCommand(
        (_, __) =>
        {
          return;
        },
        CanExecuteCommandBase);
    /// <summary>
    /// 対局ダイアログを開くコマンド。
    /// </summary>
    public static readonly ICommand OpenNormalGameDialog =
      new RelayCommand(ExecuteOpenNormalGameDialog, CanExecuteCommandBase);
    private static void ExecuteOpenNormalGameDialog(object sender,
      ExecutedRelayEventArgs e)
    {
      try
      {
        // The second argument is true here; the "_Current" variant below is identical apart from
        // passing false.
        NormalGameDialogViewModel viewModel =
          new NormalGameDialogViewModel(TheApp.Settings, true);
        using (NormalGameDialog dialog = new NormalGameDialog(viewModel))
        {
          Form owner = TheWhale.MainWindow;
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(owner) != DialogResult.OK)
            return;
          // The engines come from the dialog, while the settings come from the view model the
          // dialog edited.
          AppGameMode.GotoGameMode(dialog.BlackEngine, dialog.WhiteEngine,
            viewModel.Settings);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "対局ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 現在の条件で対局モードに開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenNormalGameDialog_Current =
      new RelayCommand(ExecuteOpenNormalGameDialog_Current, CanExecuteCommandBase);
    private static void ExecuteOpenNormalGameDialog_Current(object sender,
      ExecutedRelayEventArgs e)
    {
      try
      {
        // Same flow as ExecuteOpenNormalGameDialog, but the view model is created with false as
        // its second argument.
        NormalGameDialogViewModel viewModel =
          new NormalGameDialogViewModel(TheApp.Settings, false);
        using (NormalGameDialog dialog = new NormalGameDialog(viewModel))
        {
          Form owner = TheWhale.MainWindow;
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(owner) != DialogResult.OK)
            return;
          AppGameMode.GotoGameMode(dialog.BlackEngine, dialog.WhiteEngine,
            viewModel.Settings);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "対局ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// CSA通信対局モードに開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenCsaGameDialog =
      new RelayCommand(
        (_, __) =>
        {
          // The CSA and Floodgate commands share DoOpenGameDialog and differ only in which connect
          // data from the settings they pass.
          DoOpenGameDialog(TheApp.Settings.CD_CsaConnectData);
        },
        CanExecuteCommandBase);
    /// <summary>
    /// Floodgate通信対局モードに開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenFloodgateGameDialog =
      new RelayCommand(
        (_, __) =>
        {
          DoOpenGameDialog(TheApp.Settings.CD_FloodgateConnectData);
        },
        CanExecuteCommandBase);

    /// <summary>
    /// Shows the server game dialog for the given connect data and, on OK, switches to a CSA game
    /// mode built from the dialog's results.
    /// </summary>
    private static void DoOpenGameDialog(CsaConnectData connectData)
    {
      try
      {
        using (CsaGameDialog dialog =
              new CsaGameDialog(new CsaGameDialogViewModel(TheApp.Settings, connectData)))
        {
          Form owner = TheWhale.MainWindow;
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(owner) != DialogResult.OK)
            return;
          // The mode is built directly from the view model's edited ConnectData, the chosen engine
          // and two flags. If its constructor or NextMode throws, the catch below reports the
          // failure.
          AppMode.NextMode(new AppCsaGameMode(
            dialog.ViewModel.ConnectData, dialog.Engine, dialog.ViewModel.IsSuccessive,
            dialog.ViewModel.IsShowGameOverMessage), false);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "サーバー通信対局ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 検討モードを開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenAnalyzeDialog =
      new RelayCommand(ExecuteOpenAnalyzeDialog, CanExecuteCommandBase);
    private static void ExecuteOpenAnalyzeDialog(object sender,
      ExecutedRelayEventArgs e)
    {
      try
      {
        using (AnalyzeDialog dialog = new AnalyzeDialog(
          new AnalyzeDialogViewModel(TheApp.Settings)))
        {
          Form owner = TheWhale.MainWindow;
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(owner) != DialogResult.OK)
            return;
          // GotoAnalyzeMode catches its own mode-switch errors, but its null check on the engine
          // list throws outside that try, so a null list lands in this catch.
          AppAnalyzeMode.GotoAnalyzeMode(dialog.EngineList);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "検討ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 観戦モードを開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenWatchDialog =
      new RelayCommand(ExecuteOpenWatchDialog, CanExecuteCommandBase);
    private static void ExecuteOpenWatchDialog(object sender,
      ExecutedRelayEventArgs e)
    {
      try
      {
        WatchDialogViewModel viewModel = new WatchDialogViewModel(TheApp.Settings);
        using (WatchDialog dialog = new WatchDialog(viewModel))
        {
          Form owner = TheWhale.MainWindow;
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(owner) != DialogResult.OK)
            return;
          // The whole view model, not just copied values, is handed to the watch mode together
          // with the selected engines.
          AppWatchMode.GotoWatchMode(dialog.EngineList, viewModel);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "観戦ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 棋譜解析モードを開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenLookbackDialog =
      new RelayCommand(ExecuteOpenLookbackDialog, CanExecuteCommandBase);
    private static void ExecuteOpenLookbackDialog(object sender,
      ExecutedRelayEventArgs e)
    {
      try
      {
        LookbackDialogViewModel viewModel = new LookbackDialogViewModel(TheApp.Settings);
        using (LookbackDialog dialog = new LookbackDialog(viewModel))
        {
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(TheWhale.MainWindow) != DialogResult.OK)
            return;
          // Passes the engine list plus the MultiPV count, think time in seconds and the
          // tail-to-head flag read from the edited view model.
          AppLookbackMode.Goto(dialog.EngineList, viewModel.MultiPVCount,
            viewModel.ThinkTimeSeconds, viewModel.IsTailToHead);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "棋譜解析ダイアログの表示に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 棋譜入力モードを開始するコマンド。
    /// </summary>
    public static readonly ICommand OpenInputDialog =
      new RelayCommand(ExecuteOpenInputDialog, CanExecuteOpenInputDialog);
    /// <summary>
    /// Unlike most commands, this one ignores the mode's QueryCommand and is enabled only while no
    /// mode is active.
    /// </summary>
    private static void CanExecuteOpenInputDialog(object sender,
      CanExecuteRelayEventArgs e)
    {
      e.CanExecute = AppMode.CurrentType == AppModeType.None;
    }
    private static void ExecuteOpenInputDialog(object sender,
      ExecutedRelayEventArgs e)
    {
      try
      {
        using (InputDialog dialog = new InputDialog(TheApp.Settings))
        {
          Form owner = TheWhale.MainWindow;
          DialogUtil.SetCenterMouse(dialog);
          DialogUtil.AdjustInDisplay(dialog);
          if (dialog.ShowDialog(owner) != DialogResult.OK)
            return;
          // AppInputMode is created without arguments; nothing from the dialog object is passed on
          // after OK.
          AppMode.NextMode(new AppInputMode(), false);
        }
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "棋譜入力モードを開始できませんでした (T∇T)");
      }
    }

    /// <summary>
    /// 局面編集モードを開始するコマンド。
    /// </summary>
    public static readonly ICommand StartEditMode =
      new RelayCommand(ExecuteStartEditMode, CanExecuteCommandBase);
    private static void ExecuteStartEditMode(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // A failure while switching into edit mode is reported, and the user stays in the current
        // mode.
        AppMode.NextMode(new AppEditMode(), false);
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "局面編集モードを開始できませんでした (T∇T)");
      }
    }

    /// <summary>
    /// <para>局面編集を終了してモード解除するコマンド。</para>
    /// この操作は局面編集モードでのみ実行できる。
    /// </summary>
    public static readonly ICommand StopEditMode =
      new RelayCommand(ExecuteStopEditMode, CanExecuteCommandBase);
    private static void ExecuteStopEditMode(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // The command can be invoked while another mode is current, so the type is checked before
        // use.
        AppEditMode editMode = AppMode.Current as AppEditMode;
        if (editMode == null)
        {
          DialogUtil.ShowError("局面編集モードではありません (T∇T)");
          return;
        }
        // NextMode(null, false) runs only when CheckToStopMode returns true; on false the edit
        // mode stays active.
        if (editMode.CheckToStopMode())
          AppMode.NextMode(null, false);
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "局面編集モードの終了に失敗しました (T∇T)");
      }
    }

    /// <summary>
    /// 現在のユーザーモードを終了するコマンド。
    /// </summary>
    public static readonly ICommand StopMode =
      new RelayCommand(ExecuteStopMode, CanExecuteCommandBase);
    private static void ExecuteStopMode(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // This and the following Resign, Mulligan and Immediate handlers call into AppMode.Current
        // without a null check. CanExecuteCommandBase reports false while Current is null.
        AppMode.Current.OnStopMode();
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "モードの終了に失敗しました (T∇T)");
      }
    }

    /// <summary>
    /// ユーザーモードで投了するコマンド。
    /// </summary>
    public static readonly ICommand Resign =
      new RelayCommand(ExecuteResign, CanExecuteCommandBase);
    private static void ExecuteResign(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        AppMode.Current.OnResign();
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "投了に失敗しました (T∇T)");
      }
    }

    /// <summary>
    /// ユーザーモードで待ったするコマンド。
    /// </summary>
    public static readonly ICommand Mulligan =
      new RelayCommand(ExecuteMulligan, CanExecuteCommandBase);
    private static void ExecuteMulligan(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        AppMode.Current.OnMulligan();
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "待ったに失敗しました (T∇T)");
      }
    }

    /// <summary>
    /// ユーザーモードですぐに指すコマンド。
    /// </summary>
    public static readonly ICommand Immediate =
      new RelayCommand(ExecuteImmediate, CanExecuteCommandBase);
    private static void ExecuteImmediate(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        AppMode.Current.OnImmediateMove();
      }
      catch (Exception ex)
      {
        DialogUtil.ShowError(ex, "すぐに指すことができませんでした (T∇T)");
      }
    }

    /// <summary>
    /// 検討モードの開始・終了を切り替えるコマンド
    /// </summary>
    public static readonly ICommand ToggleStudying =
      new RelayCommand(ExecuteToggleStudying, CanExecuteToggleStudying);
    /// <summary>
    /// The base query runs first, but its result is then overwritten, so the final value depends
    /// only on whether the current mode type is Watch.
    /// </summary>
    private static void CanExecuteToggleStudying(object sender, CanExecuteRelayEventArgs e)
    {
      CanExecuteCommandBase(sender, e);
      e.CanExecute = AppMode.CurrentType == AppModeType.Watch;
    }
    private static void ExecuteToggleStudying(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        // AppModeViewModel may be null; then the toggle does nothing.
        var viewModel = TheApp.AppModeViewModel;
        if (viewModel != null)
          viewModel.IsStudying = !viewModel.IsStudying;
      }
      catch (Exception ex)
      {
        // Only this handler and ExecuteReturnToMain call ThrowIfFatal before showing the error.
        ex.ThrowIfFatal();
        DialogUtil.ShowError(ex, "検討の切替操作に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// 本譜に戻すコマンド。
    /// </summary>
    public static readonly ICommand ReturnToMain =
      new RelayCommand(ExecuteReturnToMain, CanExecuteReturnToMain);
    private static void CanExecuteReturnToMain(object sender, CanExecuteRelayEventArgs e)
    {
      CanExecuteCommandBase(sender, e);
      // The current node is read on every query, so the enabled state follows navigation in the
      // node tree.
      MoveNode currNode = TheWhale.NodeTree.CurrNode;
      // Enabled, when the mode allows it, only on a side branch. The root node counts as neither,
      // so it cannot return to the main line.
      e.CanExecute = e.CanExecute && !currNode.IsMain && !currNode.IsRoot;
    }
    /// <summary>
    /// The action is performed only when the current mode is an AppWatchMode; otherwise the
    /// null-conditional call makes it a no-op.
    /// </summary>
    private static void ExecuteReturnToMain(object sender, ExecutedRelayEventArgs e)
    {
      try
      {
        (AppMode.Current as AppWatchMode)?.ReturnToMain();
      }
      catch (Exception ex)
      {
        ex.ThrowIfFatal();
        DialogUtil.ShowError(ex, "本譜に戻す操作に失敗しました(￣ω￣;)");
      }
    }

    /// <summary>
    /// ライブラリ側のコマンドにクエリイベントのハンドラを追加する。
    /// </summary>
    static Commands()
    {
      // Registered once, so the library's own commands get the same mode-dependent default as the
      // commands here.
      LibCommands.QueryCommand += CanExecuteCommandBase;
    }

    /// <summary>
    /// メニューにコマンドを紐付ける。
    /// </summary>
    /// <param name="items">紐付けるメニュー項目</param>
    public static void BindMenuCommand(this IEnumerable<ToolStripItem> items)
    {
      // Being an extension method, it can be called on a null collection; that case binds nothing.
      if (items == null)
        return;
      // Both command classes are searched, so menu items can bind to library commands as well as
      // to these.
      CommandUtil.BindMenuCommand(
        new Type[]
        {
          typeof(LibCommands),
          typeof(Commands),
        },
        items, null);
    }

    /// <summary>
    /// コマンド実行可否の既定値を取得する。現在のユーザーモードに対応する値になる。
    /// </summary>
    private static void CanExecuteCommandBase(object sender, CanExecuteRelayEventArgs e)
    {
      // Defaults to disabled, so with no current mode every command using this check stays off.
      e.CanExecute = false;
      // The current mode may set CanExecute to true for the commands it supports.
      AppMode.Current?.QueryCommand(e);
    }
  }
}
