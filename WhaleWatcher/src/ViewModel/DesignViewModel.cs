/*
 * Adds an unsaved cursor position and Load/Save for any path, which point FileName at that path
 * only for the duration of the call.
 */
using Ragnarok.MathEx;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// デザイン設定を、配信画面とメイン画面が共有するビューモデルとして使うための部分です。
/// </summary>
public sealed partial class DesignViewModel
{
    /// <summary>
    /// メイン画面の盤上にあるマウスカーソルの位置(640x360の論理座標)を取得または設定します。盤の外ならnullです。
    /// </summary>
    /// <remarks>
    /// 設定値ではないのでファイルには保存せず、変更通知もしません。配信画面がフレームごとに読みます。
    /// </remarks>
    public Pointd? CursorPos { get; set; }

    /// <summary>
    /// デザインファイル(xml)から設定を読み込みます。以後の既定の保存先は変わりません。
    /// </summary>
    public void Load(string path) => WithFileName(path, Reload);

    /// <summary>
    /// 設定をデザインファイル(xml)に保存します。
    /// </summary>
    public void Save(string path) => WithFileName(path, Save);

    /// <summary>
    /// The finally restores the old FileName even when Reload or Save throws, so the default save
    /// target never changes.
    /// </summary>
    private void WithFileName(string path, Action action)
    {
        var fileName = FileName;
        FileName = Path.GetFullPath(path);
        try
        {
            action();
        }
        finally
        {
            FileName = fileName;
        }
    }
}
