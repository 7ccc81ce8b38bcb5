namespace WhaleLibrary.Core;

/// <summary>
/// 対局結果です。ある手番から見た結果を表します。
/// </summary>
public enum GameResult
{
    /// <summary>
    /// 結果がまだない、または不明です。
    /// </summary>
    None,
    NotOver = None,
    Unknown = None,
    Win,
    Lose,
    Draw,
}

/// <summary>
/// 対局の終わり方です。同じ意味の名前は同じ値になります。
/// </summary>
public enum GameReason
{
    /// <summary>
    /// 理由なし(CSA対局の終局以外の通知)
    /// </summary>
    Invalid,
    /// <summary>
    /// 中断
    /// </summary>
    Interrupt,
    Chudan = Interrupt,
    Other = Interrupt,
    Resign,
    Jishogi,
    Sennichite,
    Repetition = Sennichite,
    OuteSennichite,
    PerpetualCheck = OuteSennichite,
    TimeUp,
    Timeup = TimeUp,
    IllegalMove,
    CheckMate,
    Mate = CheckMate,
    MaxMoves,
    MoveMax = MaxMoves,
}
