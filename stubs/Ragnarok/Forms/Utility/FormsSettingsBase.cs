// Stand-in for the Ragnarok library (the maker's own, not available): FormsSettingsBase.
using Ragnarok.Utility;

namespace Ragnarok.Forms.Utility
{
    /// <summary>
    /// フォームアプリケーション向けの設定の基本クラスです。
    /// 保存と読み込みは<see cref="AppSettingsBase"/>と同じです。
    /// </summary>
    public class FormsSettingsBase : AppSettingsBase
    {
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            base.OnSettingsLoaded(sender, e);
            NotifySettingsLoaded(e);
        }

        /// <summary>
        /// 設定値が読み込まれた後に呼ばれます。
        /// </summary>
        protected virtual void NotifySettingsLoaded(SettingsLoadedEventArgs e)
        {
        }
    }
}
