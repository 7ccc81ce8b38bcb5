/*
 * Downloads a JSON list of games, keeps those that start on a given date, and shows each one in a
 * list box through a Format handler; the caller reads SelectedGame after OK.
 */
using System.Text;
using Ragnarok.Utility;
using WhaleLibrary.File.Json;
using WhaleWatcher.AppModes;

namespace WhaleWatcher.View.Dialog;

/// <summary>
/// 中継されている対局の一覧から観戦する対局を選ぶダイアログです。
/// </summary>
public sealed class LiveKifuListDialog : Form
{
    public LiveKifuListDialog()
    {
        InitializeComponent();
        WhaleLibrary.View.ViewUtil.InitializeForm(this);
        this.kifuListBox.Format += (_, e) =>
        {
            var g = (JsonGame)e.ListItem;
            // Only the display text is formatted; the item stays a JsonGame, which SelectedGame
            // casts back.
            e.Value = $"{g.StartTime:HH:mm} {g.EventName} {g.BlackPlayer} - {g.WhitePlayer} ({g.EndMarkText})";
        };
    }

    /// <summary>
    /// 設定の WD_LiveKifuListUrl から対局の一覧(JSON)を取得し、指定日に始まる対局を表示します。
    /// </summary>
    public void SetKifuList(DateTime date)
    {
        // A null download result becomes an exception, so the caller sees the failure instead of
        // an empty list.
        var bytes = AppWatchUtil.GetBytes(new Uri(TheApp.Settings.WD_LiveKifuListUrl))
            ?? throw new WhaleWatcherException("対局の一覧を取得できませんでした。");
        var games = JsonUtil.Deserialize<List<JsonGame>>(Encoding.UTF8.GetString(bytes));
        // Only the date parts are compared, so any start time on that day matches.
        this.kifuListBox.Items.AddRange(games.Where(g => g.StartTime.Date == date.Date).ToArray());
    }

    /// <summary>
    /// 選ばれた対局
    /// </summary>
    public JsonGame? SelectedGame => this.kifuListBox.SelectedItem as JsonGame;

    #region デザイナーで生成されたコード
    private void InitializeComponent()
    {
        this.kifuListBox = new ListBox();
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.SuspendLayout();
        //
        // kifuListBox
        //
        this.kifuListBox.FormattingEnabled = true;
        this.kifuListBox.Location = new Point(12, 12);
        this.kifuListBox.Name = "kifuListBox";
        this.kifuListBox.Size = new Size(560, 300);
        this.kifuListBox.TabIndex = 0;
        //
        // okButton
        //
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Location = new Point(396, 322);
        this.okButton.Name = "okButton";
        this.okButton.Size = new Size(85, 30);
        this.okButton.TabIndex = 1;
        this.okButton.Text = "OK";
        //
        // cancelButton
        //
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(487, 322);
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.Size = new Size(85, 30);
        this.cancelButton.TabIndex = 2;
        this.cancelButton.Text = "キャンセル";
        //
        // LiveKifuListDialog
        //
        this.AcceptButton = this.okButton;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(584, 364);
        this.Controls.Add(this.kifuListBox);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "LiveKifuListDialog";
        this.ShowInTaskbar = false;
        this.Text = "対局の一覧";
        this.ResumeLayout(false);
    }

    private ListBox kifuListBox = null!;
    private Button okButton = null!;
    private Button cancelButton = null!;
    #endregion
}
