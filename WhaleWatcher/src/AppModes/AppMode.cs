/*
 * Base for the application's modes, plus the static switch that keeps exactly one of them current.
 * NextMode asks the candidate whether it may start, stops and disposes the old mode, then makes
 * the candidate current and runs OnModeSetup and OnModeStarted in that order, before raising
 * ModeChanged and refreshing command states. Subclasses override the protected hooks. Command
 * availability is asked of the current mode through QueryCommand, and a private IdleMode stands in
 * whenever no real mode runs.
 */
using Ragnarok.Forms;
using Ragnarok.Forms.Input;
using Ragnarok.ObjectModel;
using Ragnarok.Utility;
using WhaleLibrary;
using WhaleLibrary.Command;
using WhaleWatcher.Command;

namespace WhaleWatcher.AppModes;

/// <summary>
/// 検討や対局などのアプリケーションのモードの基底クラスです。
/// 同時に実行されるモードは<see cref="Current"/>の一つだけで、モードを実行していないときは
/// 種類が<see cref="AppModeType.None"/>のモードになります。
/// </summary>
public abstract class AppMode : NotifyObject, IDisposable
{
    /// <summary>
    /// 局面編集モードと対局モードだけが扱うコマンドです。基底クラスはこれらを有効にしません。
    /// </summary>
    private static readonly ICommand[] OwnModeCommands =
    {
        Commands.StopEditMode, Commands.Resign, Commands.Mulligan, Commands.Immediate,
        LibCommands.FlipBoardPieces, LibCommands.FlipTurn, LibCommands.SetBoard,
        LibCommands.SetNoHandicapBoard, LibCommands.SetProblemBoard,
        LibCommands.AllPieceToKomaBox, LibCommands.KomaBoxPieceToWhiteHandBox,
    };

    /// <summary>
    /// 実行中のモードを取得します。
    /// </summary>
    public static AppMode? Current { get; private set; }

    /// <summary>
    /// 実行中のモードの種類を取得します。
    /// </summary>
    public static AppModeType CurrentType => Current?.ModeType ?? AppModeType.None;

    /// <summary>
    /// モードが変わったときに呼ばれます。
    /// </summary>
    public static event EventHandler? ModeChanged;

    /// <summary>
    /// 実行中のモードを終了し、次のモードを開始します。
    /// </summary>
    /// <param name="next">次のモード。nullならモードを実行していない状態に戻ります。</param>
    /// <param name="force">trueなら次のモードの開始確認(保存の確認など)を行いません。</param>
    /// <remarks>
    /// 開始確認で断られたときは今のモードのままで、次のモードはここで破棄します。
    /// 次のモードになる前に例外が出たときは、次のモードを破棄してから例外を投げ直します。
    /// 開始中に例外が出たときは、次のモードを終了してから例外を投げ直します。
    /// </remarks>
    public static void NextMode(AppMode? next, bool force)
    {
        // A null request becomes an IdleMode, so the idle state is itself a mode object with its
        // own hooks.
        next ??= new IdleMode();
        try
        {
            // With force the check is skipped; the game-over path and the recovery call below use
            // it so that no prompt can block the switch.
            if (!force && !next.OnCheckStartMode())
            {
                // A rejected candidate never becomes current, so it is disposed here and the
                // running mode continues untouched.
                next.Dispose();
                return;
            }

            var old = Current;
            if (old != null)
            {
                // The old mode is marked stopped before its hook runs and is disposed right after;
                // a mode object is never restarted.
                old.IsModeStarted = false;
                old.OnModeStopped();
                old.Dispose();
            }
        }
        catch
        {
            // The candidate never became current, so it is disposed here to keep every created
            // mode disposed exactly once.
            next.Dispose();
            throw;
        }

        // Current is set before setup, so CurrentType already reports the new mode inside its
        // hooks.
        Current = next;
        try
        {
            next.OnModeSetup();
            // IsModeStarted is still false during OnModeSetup and becomes true just before
            // OnModeStarted.
            next.IsModeStarted = true;
            next.OnModeStarted();
        }
        catch
        {
            // 開始できなかったモードは終了して、モードを実行していない状態に戻します。
            NextMode(null, true);
            // Rethrown after the fallback to idle, so the caller still sees the failure.
            throw;
        }

        // Raised only after the new mode has started, with that mode as sender; a rejected
        // candidate raises nothing.
        ModeChanged?.Invoke(next, EventArgs.Empty);
        // Command states are re-queried because availability depends on the current mode's
        // OnQueryCommand.
        FormsUtil.InvalidateCommand();
    }

    protected AppMode(AppModeType type)
    {
        ModeType = type;
    }

    /// <summary>
    /// モードの種類を取得します。
    /// </summary>
    public AppModeType ModeType { get; }

    /// <summary>
    /// モードの表示名を取得します。
    /// </summary>
    public string ModeName => EnumUtil.GetLabel(ModeType);

    /// <summary>
    /// モードが開始されてから終了するまでの間trueになります。
    /// </summary>
    public bool IsModeStarted { get; private set; }

    /// <summary>
    /// 破棄されたかどうかを取得します。
    /// </summary>
    public bool IsDisposed { get; private set; }

    public void Dispose()
    {
        // Repeated calls return here, so OnDisposed runs at most once.
        if (IsDisposed)
            return;
        IsDisposed = true;
        OnDisposed(true);
    }

    /// <summary>
    /// コマンドの実行可否をこのモードに問い合わせます。
    /// </summary>
    public void QueryCommand(CanExecuteRelayEventArgs e) => OnQueryCommand(e);

    /// <summary>
    /// モードの終了が要求されたときに呼ばれます。既定ではモードを実行していない状態に戻ります。
    /// </summary>
    public virtual void OnStopMode() => NextMode(null, false);

    /// <summary>
    /// 投了が要求されたときに呼ばれます。
    /// </summary>
    public virtual void OnResign() { }

    /// <summary>
    /// 待ったが要求されたときに呼ばれます。
    /// </summary>
    public virtual void OnMulligan() { }

    /// <summary>
    /// すぐに指すことが要求されたときに呼ばれます。
    /// </summary>
    public virtual void OnImmediateMove() { }

    /// <summary>
    /// モードを開始してよいか確認します。falseならモードは変わりません。
    /// </summary>
    protected virtual bool OnCheckStartMode() => true;

    /// <summary>
    /// モードの開始前に呼ばれます。読み筋の自動再生、指し手の矢印、背景と囲いのエフェクトを
    /// 使わない状態に戻すので、使うモードはこの後で有効にします。
    /// </summary>
    protected virtual void OnModeSetup()
    {
        // Every mode starts with these features off; overrides call base first and then enable
        // what they use.
        TheWhale.AutoPlayManager.CanAutoPlay = false;
        TheWhale.MoveArrowViewModel.CanArrowVisibleMode = false;
        // メインウィンドウを作る前は無い
        if (TheWhale.EffectManager != null)
        {
            TheWhale.EffectManager.InTheBackgroundEffectEnabledMode = false;
            TheWhale.EffectManager.InTheCastleEffectEnabledMode = false;
        }
    }

    /// <summary>
    /// モードが開始されたときに呼ばれます。
    /// </summary>
    protected virtual void OnModeStarted() { }

    /// <summary>
    /// モードが終了したときに呼ばれます。この後モードは破棄されます。
    /// </summary>
    protected virtual void OnModeStopped() { }

    /// <summary>
    /// コマンドの実行可否を決めます。既定では処理中でなければ、局面編集と対局のコマンド以外を
    /// 有効にします。
    /// </summary>
    protected virtual void OnQueryCommand(CanExecuteRelayEventArgs e)
    {
        // This only ever sets true, so a command stays disabled unless some override enables it.
        // Overrides can still turn a command off after calling base.
        if (!TheWhale.MainViewModel.IsBusy && !OwnModeCommands.Contains(e.Command))
            e.CanExecute = true;
    }

    /// <summary>
    /// 破棄されるときに呼ばれます。
    /// </summary>
    protected virtual void OnDisposed(bool disposing) { }

    /// <summary>
    /// モードを実行していない状態です。盤上の駒をマウスで動かせます。
    /// </summary>
    private sealed class IdleMode : AppMode
    {
        public IdleMode()
            : base(AppModeType.None)
        {
        }

        protected override void OnModeSetup()
        {
            base.OnModeSetup();
            TheWhale.MainViewModel.EditMode = EditMode.Play;
            TheWhale.MainViewModel.CanMakeMoveByGui = true;
        }

        protected override void OnQueryCommand(CanExecuteRelayEventArgs e)
        {
            // Base runs first, so this override only narrows its result.
            base.OnQueryCommand(e);
            // 終了するモードがありません。
            if (e.Command == Commands.StopMode)
                e.CanExecute = false;
        }
    }
}
