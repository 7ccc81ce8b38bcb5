/*
 * Lists the kinds of application mode; each label becomes a mode's ModeName through
 * EnumUtil.GetLabel.
 */
using Ragnarok.Utility;

namespace WhaleWatcher.AppModes;

/// <summary>
/// アプリケーションのモードの種類です。表示名はウィンドウのタイトルやメッセージに使います。
/// </summary>
public enum AppModeType
{
    /// <summary>
    /// どのモードも実行していない状態です。
    /// </summary>
    [Label("通常モード")]
    None,
    /// <summary>
    /// Alias of None with the same value 0.
    /// </summary>
    Null = None,
    [Label("検討モード")]
    Analyze,
    [Label("局面編集モード")]
    Edit,
    [Label("対局モード")]
    Game,
    [Label("通信対局モード")]
    CsaGame,
    [Label("棋譜入力モード")]
    Input,
    [Label("棋譜解析モード")]
    Lookback,
    [Label("観戦モード")]
    Watch,
}
