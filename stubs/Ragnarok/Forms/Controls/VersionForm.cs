// Stand-in for the Ragnarok library (the maker's own, not available): VersionForm.
using System;
using System.Drawing;
using System.Windows.Forms;
using Ragnarok.Utility.AssemblyUtility;

namespace Ragnarok.Forms.Controls
{
    /// <summary>
    /// アセンブリの名前、バージョン、著作権を表示するバージョン情報ダイアログです。
    /// </summary>
    public class VersionForm : Form
    {
        private readonly Label titleLabel;
        private readonly Label versionLabel;
        private readonly Label copyrightLabel;
        private AssemblyAccessor? assemblyAccessor;

        public VersionForm()
        {
            this.titleLabel = new Label { AutoSize = true, Location = new Point(16, 16), Font = new Font(Font.FontFamily, 12f, FontStyle.Bold) };
            this.versionLabel = new Label { AutoSize = true, Location = new Point(16, 48) };
            this.copyrightLabel = new Label { AutoSize = true, Location = new Point(16, 72) };
            var okButton = new Button
            {
                Text = "OK",
                DialogResult = DialogResult.OK,
                Anchor = AnchorStyles.Right | AnchorStyles.Bottom,
                Location = new Point(216, 104),
            };

            SuspendLayout();
            Text = "バージョン情報";
            ClientSize = new Size(304, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = okButton;
            CancelButton = okButton;
            Controls.AddRange(new Control[] { this.titleLabel, this.versionLabel, this.copyrightLabel, okButton });
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// 表示するアセンブリの情報を取得または設定します。
        /// </summary>
        public AssemblyAccessor? AssemblyAccessor
        {
            get => this.assemblyAccessor;
            set
            {
                this.assemblyAccessor = value;
                this.titleLabel.Text = value?.Title ?? string.Empty;
                this.versionLabel.Text = value is null ? string.Empty : "バージョン " + value.Version;
                this.copyrightLabel.Text = value?.Copyright ?? string.Empty;
                Text = value is null ? "バージョン情報" : value.Title + "のバージョン情報";
            }
        }
    }
}
