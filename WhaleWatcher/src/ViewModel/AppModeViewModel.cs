/*
 * Holds whether the application is currently studying and derives the study button's caption and
 * icon from that one flag. Both derived properties are marked DependOn IsStudying, so they are
 * tied to that flag's changes.
 */
using Ragnarok.ObjectModel;
using System.Drawing;
using WhaleWatcher.Properties;

namespace WhaleWatcher.ViewModel;

/// <summary>
/// アプリケーションのモードを表わす
/// </summary>
public sealed class AppModeViewModel : NotifyObject
{
    /// <summary>
    /// 検討中かどうか
    /// </summary>
    public bool IsStudying
    {
        get { return GetValue<bool>(); }
        set { SetValue(value); }
    }

    [DependOn(nameof(IsStudying))]
    public string IsStudyingButtonText
    {
        get
        {
            // While studying, the button offers to end the study. Otherwise it offers to start
            // one.
            if (IsStudying)
                return "検討を終了";
            else
                return "検討を開始";
        }
    }

    [DependOn(nameof(IsStudying))]
    public Bitmap IsStudyingButtonImage
    {
        get
        {
            // The exclamation icon pairs with the "end" caption and the information icon with the
            // "start" caption.
            if (IsStudying)
                return Resources.exclamation;
            else
                return Resources.information;
        }
    }
}
