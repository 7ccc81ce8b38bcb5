namespace WhaleLibrary.View
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Ragnarok.Forms;
    using Ragnarok.Forms.Bindings;
    using Ragnarok.Shogi;
    using WhaleLibrary.Usi;
    using WhaleLibrary.View.Controls;
    using WhaleLibrary.ViewModel;

    public class InfoForm : Form
    {
        private readonly BindingsCollection bindings;
        private readonly InfoFormViewModel model;
        private IContainer components;
        private SplitContainer gameSplitContainer;
        private ThinkControl blackThinkControl;
        private ThinkControl whiteThinkControl;

        public InfoForm(InfoFormViewModel model)
        {
            this.InitializeComponent();
            ViewUtil.InitializeForm(this);
            bindings = new BindingsCollection(this);
            this.model = model;
            // Change events may come from other threads, so the update is marshalled onto the UI
            // thread.
            this.model.GameModel.AddPropertyChangedHandler("BlackEngine",
                (_, __) => this.UIProcess(() => OnEngineChanged(BWType.Black)));
            this.model.GameModel.AddPropertyChangedHandler("WhiteEngine",
                (_, __) => this.UIProcess(() => OnEngineChanged(BWType.White)));
            ViewUtil.LoadLocationAndSize(this, model.Settings, bindings, "AS_InfoFormOpened", "AS_InfoFormLocation", "AS_InfoFormSize");

            // Run once for each side so the layout and bindings match the engines already set
            // before any change event arrives.
            OnEngineChanged(BWType.Black);
            OnEngineChanged(BWType.White);
        }

        /// <summary>
        /// Both sides' engines are read each time, because a change on one side can change which
        /// panels are shown.
        /// </summary>
        private void OnEngineChanged(BWType turn)
        {
            var blackEngine = this.model.GameModel.BlackEngine;
            var whiteEngine = this.model.GameModel.WhiteEngine;

            UpdateLayout(blackEngine, whiteEngine);

            if (turn == BWType.Black)
            {
                UpdateEngine(blackEngine, turn);
            }
            else if (turn == BWType.White)
            {
                UpdateEngine(whiteEngine, turn);
            }
        }

        /// <summary>
        /// A panel is shown only for a side played by a computer engine; with no computer on either
        /// side, the second panel follows DefaultIsSingle.
        /// </summary>
        private void UpdateLayout(UsiEngine bengine, UsiEngine wengine)
        {
            bool isBlackComputer = bengine != null && bengine.EngineType == UsiEngineType.Computer;
            bool isWhiteComputer = wengine != null && wengine.EngineType == UsiEngineType.Computer;

            if (isBlackComputer && isWhiteComputer)
            {
                this.gameSplitContainer.Panel1Collapsed = false;
                this.gameSplitContainer.Panel2Collapsed = false;
            }
            else if (!isBlackComputer && !isWhiteComputer)
            {
                this.gameSplitContainer.Panel1Collapsed = false;
                this.gameSplitContainer.Panel2Collapsed = this.model.DefaultIsSingle;
            }
            else if (isBlackComputer)
            {
                this.gameSplitContainer.Panel1Collapsed = false;
                this.gameSplitContainer.Panel2Collapsed = true;
            }
            else
            {
                this.gameSplitContainer.Panel1Collapsed = true;
                this.gameSplitContainer.Panel2Collapsed = false;
            }
        }

        private void UpdateEngine(UsiEngine engine, BWType turn)
        {
            var control = (turn == BWType.Black ? this.blackThinkControl : this.whiteThinkControl);
            control.BindEngine(engine);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.gameSplitContainer = new SplitContainer();
            this.blackThinkControl = new ThinkControl();
            this.whiteThinkControl = new ThinkControl();
            ((ISupportInitialize)this.gameSplitContainer).BeginInit();
            this.gameSplitContainer.Panel1.SuspendLayout();
            this.gameSplitContainer.Panel2.SuspendLayout();
            this.gameSplitContainer.SuspendLayout();
            this.SuspendLayout();
            this.gameSplitContainer.AccessibleRole = AccessibleRole.ScrollBar;
            this.gameSplitContainer.Dock = DockStyle.Fill;
            this.gameSplitContainer.Location = new Point(0, 0);
            this.gameSplitContainer.Name = "gameSplitContainer";
            this.gameSplitContainer.Orientation = Orientation.Horizontal;
            this.gameSplitContainer.Panel1.Controls.Add(this.blackThinkControl);
            this.gameSplitContainer.Panel2.Controls.Add(this.whiteThinkControl);
            this.gameSplitContainer.Size = new Size(720, 261);
            this.gameSplitContainer.SplitterDistance = 0x83;
            this.gameSplitContainer.TabIndex = 3;
            this.blackThinkControl.BWType = BWType.Black;
            this.blackThinkControl.Dock = DockStyle.Fill;
            this.blackThinkControl.Location = new Point(0, 0);
            this.blackThinkControl.Name = "blackThinkControl";
            this.blackThinkControl.Size = new Size(720, 0x83);
            this.blackThinkControl.TabIndex = 8;
            this.whiteThinkControl.BWType = BWType.White;
            this.whiteThinkControl.Dock = DockStyle.Fill;
            this.whiteThinkControl.Location = new Point(0, 0);
            this.whiteThinkControl.Name = "whiteThinkControl";
            this.whiteThinkControl.Size = new Size(720, 0x7e);
            this.whiteThinkControl.TabIndex = 8;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(720, 0x105);
            base.Controls.Add(this.gameSplitContainer);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "InfoForm";
            base.ShowInTaskbar = false;
            this.Text = "情報ウィンドウ";
            this.gameSplitContainer.Panel1.ResumeLayout(false);
            this.gameSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.gameSplitContainer).EndInit();
            this.gameSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
