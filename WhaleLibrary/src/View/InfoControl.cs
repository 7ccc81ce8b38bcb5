/*
 * Shows two think panels, black in the top half of a horizontal split and white in the bottom, and
 * keeps them matched to the shared game model's engines. Engine change events and two initial
 * calls run OnEngineChanged. It first sets which halves are collapsed, using both engines, and
 * then rebinds only the changed side's panel.
 */
namespace WhaleLibrary.View
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Ragnarok.Forms;
    using Ragnarok.Forms.Bindings;
    using WhaleLibrary.Core;
    using WhaleLibrary.Model;
    using WhaleLibrary.Usi;
    using WhaleLibrary.View.Controls;
    using WhaleLibrary.ViewModel;

    public class InfoControl : UserControl
    {
        private readonly GameModel model;
        private IContainer components;
        private SplitContainer gameSplitContainer;
        private ThinkControl blackThinkControl;
        private ThinkControl whiteThinkControl;

        public InfoControl()
        {
            this.InitializeComponent();
            this.model = TheWhale.GameModel;
            // Change events may come from other threads, so the update is marshalled onto the UI
            // thread.
            this.model.AddPropertyChangedHandler("BlackEngine",
                (_, __) => this.UIProcess(() => OnEngineChanged(Colour.Black)));
            this.model.AddPropertyChangedHandler("WhiteEngine",
                (_, __) => this.UIProcess(() => OnEngineChanged(Colour.White)));

            // Run once for each side so the layout and bindings match the engines already set
            // before any change event arrives.
            OnEngineChanged(Colour.Black);
            OnEngineChanged(Colour.White);
        }

        /// <summary>
        /// Both sides' engines are read each time, because a change on one side can change which
        /// panels are shown.
        /// </summary>
        private void OnEngineChanged(Colour turn)
        {
            var blackEngine = this.model.BlackEngine;
            var whiteEngine = this.model.WhiteEngine;

            UpdateLayout(blackEngine, whiteEngine);

            // Only the side named by turn is rebound; any other colour value rebinds neither
            // panel.
            if (turn == Colour.Black)
            {
                UpdateEngine(blackEngine, turn);
            }
            else if (turn == Colour.White)
            {
                UpdateEngine(whiteEngine, turn);
            }
        }

        /// <summary>
        /// A panel is shown only for a side played by a computer engine; with no computer on either
        /// side, both panels are shown.
        /// </summary>
        private void UpdateLayout(UsiEngine bengine, UsiEngine wengine)
        {
            // A null engine counts as not a computer.
            bool isBlackComputer = bengine != null && bengine.EngineType == UsiEngineType.Computer;
            bool isWhiteComputer = wengine != null && wengine.EngineType == UsiEngineType.Computer;

            // Two computers and no computers give the same result, showing both halves. Only the
            // mixed cases collapse the side without a computer.
            if (isBlackComputer && isWhiteComputer)
            {
                this.gameSplitContainer.Panel1Collapsed = false;
                this.gameSplitContainer.Panel2Collapsed = false;
            }
            else if (!isBlackComputer && !isWhiteComputer)
            {
                this.gameSplitContainer.Panel1Collapsed = false;
                this.gameSplitContainer.Panel2Collapsed = false;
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

        private void UpdateEngine(UsiEngine engine, Colour turn)
        {
            // Black uses the top control, and any other colour the bottom one.
            var control = (turn == Colour.Black ? this.blackThinkControl : this.whiteThinkControl);
            // The engine is passed as read from the model, so it may be null when that side has
            // none.
            control.BindEngine(engine);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the child controls are handled by
            // base.Dispose.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs before the model is read, so both panels already have their colour and docking when
        /// the first binding happens.
        /// </summary>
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
            this.blackThinkControl.Colour = Colour.Black;
            this.blackThinkControl.Dock = DockStyle.Fill;
            this.blackThinkControl.Location = new Point(0, 0);
            this.blackThinkControl.Name = "blackThinkControl";
            this.blackThinkControl.Size = new Size(720, 0x83);
            this.blackThinkControl.TabIndex = 8;
            this.whiteThinkControl.Colour = Colour.White;
            this.whiteThinkControl.Dock = DockStyle.Fill;
            this.whiteThinkControl.Location = new Point(0, 0);
            this.whiteThinkControl.Name = "whiteThinkControl";
            this.whiteThinkControl.Size = new Size(720, 0x7e);
            this.whiteThinkControl.TabIndex = 8;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(720, 0x105);
            base.Controls.Add(this.gameSplitContainer);
            base.Name = "InfoControl";
            this.Text = "情報ウィンドウ";
            this.gameSplitContainer.Panel1.ResumeLayout(false);
            this.gameSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.gameSplitContainer).EndInit();
            this.gameSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
