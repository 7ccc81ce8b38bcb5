/*
 * Helpers shared by the modes. They cover ending a mode on error, switching mouse input, clock and
 * effects when the turn changes, and building the game-over message. The error and game-over paths
 * run their work through FormsUtil.UIProcess and always finish with AppMode.NextMode.
 */
using Ragnarok.Forms;
using WhaleLibrary;
using WhaleLibrary.Core;
using WhaleLibrary.Usi;

namespace WhaleWatcher.AppModes;

/// <summary>
/// 各モードで共通に使う処理です。
/// </summary>
public static class ModeUtil
{
    /// <summary>
    /// モードを終了してからエラーを表示します。
    /// </summary>
    public static void OnError(string message) => OnError(null, message);

    /// <summary>
    /// モードを終了してからエラーを表示します。
    /// </summary>
    public static void OnError(Exception? ex, string message)
    {
        FormsUtil.UIProcess(() =>
        {
            // Not forced, unlike OnGameOver, so the next mode's start check still runs.
            AppMode.NextMode(null, false);
            TheWhale.ShowError(ex, message);
        });
    }

    /// <summary>
    /// 盤上の駒をマウスで動かせないようにします。
    /// </summary>
    public static void DisableMakeMove()
    {
        TheWhale.MainViewModel.CanMakeMoveByGui = false;
    }

    /// <summary>
    /// 手番のエンジンが人間のときだけ、盤上の駒をマウスで動かせるようにします。
    /// </summary>
    public static void SetEditMode(UsiEngine engine)
    {
        TheWhale.MainViewModel.EditMode = EditMode.Play;
        // Only a human player's turn enables mouse moves; an engine's turn turns them off.
        TheWhale.MainViewModel.CanMakeMoveByGui = engine.IsPlayer;
    }

    /// <summary>
    /// 手番が変わったときに、マウスでの操作、持ち時間、手数を手番に合わせます。
    /// </summary>
    /// <param name="engine">手番側のエンジン。nullなら相手(通信先)の手番です。</param>
    public static void SetMoveSetting(Board board, UsiEngine? engine)
    {
        if (engine != null)
            SetEditMode(engine);
        else
            DisableMakeMove();
        // The clock and the effects follow board.Turn and board.MoveCount as they are at the time
        // of the call.
        TheWhale.TimeManager.StartThinkingTime(board.Turn);
        TheWhale.EffectManager.ChangeMoveCount(board.MoveCount);
        // Refreshes command states because the side to move changed.
        FormsUtil.InvalidateCommand();
    }

    /// <summary>
    /// 終局を知らせるメッセージを作ります。
    /// </summary>
    /// <param name="turn">結果を見る側の手番</param>
    /// <param name="result"><paramref name="turn"/>から見た結果</param>
    public static string CreateDialogMessage(string blackName, string whiteName, Colour turn,
        GameResult result, GameReason reason)
    {
        // Unlisted reasons, including Invalid, fall back to the interrupted text.
        var reasonText = reason switch
        {
            GameReason.Resign => "投了",
            GameReason.CheckMate => "詰み",
            GameReason.TimeUp => "時間切れ",
            GameReason.Sennichite => "千日手",
            GameReason.OuteSennichite => "連続王手の千日手",
            GameReason.Jishogi => "持将棋",
            GameReason.IllegalMove => "反則",
            GameReason.MaxMoves => "最大手数",
            _ => "中断",
        };
        var win = turn.GetWinTurn(result);
        // Win and Lose both name the winner computed above, e.g. Resign with Black winning gives
        // 投了により先手の{blackName}さんの勝ちです。 Other results, with no Win, Lose or Draw, get the plain
        // ended text.
        return result switch
        {
            GameResult.Win or GameResult.Lose =>
                $"{reasonText}により{(win == Colour.Black ? "先手の" + blackName : "後手の" + whiteName)}さんの勝ちです。",
            GameResult.Draw => $"{reasonText}により引き分けです。",
            _ => $"{reasonText}により対局を終了しました。",
        };
    }

    /// <summary>
    /// 終局のエフェクトを出し、メッセージがあれば表示してから次のモードに移ります。
    /// </summary>
    /// <param name="turn">結果を見る側の手番</param>
    /// <param name="result"><paramref name="turn"/>から見た結果</param>
    /// <param name="nextMode">次のモード。nullならモードを終了します。続けて始める対局では保存を尋ねません。</param>
    public static void OnGameOver(Colour turn, GameResult result, GameReason reason, string message,
        AppMode? nextMode = null)
    {
        FormsUtil.UIProcess(() =>
        {
            // 理由のない終局にはエフェクトがありません。
            if (reason != GameReason.Invalid)
            {
                var manager = TheWhale.EffectManager;
                manager.AddEffect(manager.CreateGameOverEffect(reason, turn.GetWinTurn(result)));
            }
            // A null or empty message skips the dialog, which is how callers suppress it.
            if (!string.IsNullOrEmpty(message))
                DialogUtil.Show(TheWhale.MainWindow, message, "対局終了", MessageBoxButtons.OK);
            // Forced, so the next mode's start check is skipped; a null nextMode returns to idle.
            AppMode.NextMode(nextMode, true);
        });
    }
}
