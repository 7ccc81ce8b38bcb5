namespace WhaleLibrary.Core;

/// <summary>
/// 局面で指し手を指すときの検証や処理の方法です。
/// </summary>
/// <remarks>
/// 駒の動き、駒取り、成り、二歩、行き所のない駒はいつも調べます。
/// </remarks>
[Flags]
public enum MoveFlags
{
    /// <summary>
    /// 手番でない側の指し手を指せなくします。
    /// </summary>
    CheckTurn = 1,
    /// <summary>
    /// 自玉に王手がかかったままになる手と打ち歩詰めを指せなくします。
    /// </summary>
    CheckChecked = 2,
    /// <summary>
    /// 最後の手が投了などの特殊な指し手なら、それを取り除いてから指します。
    /// </summary>
    AutoRemoveSpecialMove = 4,
    /// <summary>
    /// 対局者が盤上で指した手ではない(エンジンなどの)指し手です。盤面の規則には関わりません。
    /// </summary>
    NoPlayer = 8,
    /// <summary>
    /// 成らなければ行き所のない手を、成る手にして指します。
    /// </summary>
    AutoPromote = 16,
    /// <summary>
    /// すべての検証を行います。
    /// </summary>
    AllValidation = CheckTurn | CheckChecked,
    /// <summary>
    /// 通常の指し方です。合法手だけを指します。
    /// </summary>
    DoMoveDefault = AllValidation,
}
