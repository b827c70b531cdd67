/*
 * Builds the page shown when the connection to a license server is lost. It names the product and
 * tells the user how much of the dead-connection timeout remains. A retry button opens the CONNECT
 * page, and Close returns OK. The remaining time is read once in InitializePanel, so the text is
 * fixed while the page is shown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
    public class ConnectionLostPanel : SplitPanel
    {
        private ShadowLabel _note;
        private ShadowLabel _title;
        private ShadowLabel _remainingNote;
        private SkinnedButton _retryConnection;

        public ConnectionLostPanel(NetworkLicenseClientLimit limit) : base(limit) 
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._title = new ZaltaVex.Licensing.v5.ShadowLabel();
            this._note = new ZaltaVex.Licensing.v5.ShadowLabel();
            this._retryConnection = new ZaltaVex.Licensing.v5.SkinnedButton();
            this._remainingNote = new ZaltaVex.Licensing.v5.ShadowLabel();
            this.BodyPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SidePanel
            // 
            this.SidePanel.Location = new System.Drawing.Point(0, 0);
            this.SidePanel.Size = new System.Drawing.Size(170, 421);
            // 
            // BodyPanel
            // 
            this.BodyPanel.Controls.Add(this._retryConnection);
            this.BodyPanel.Controls.Add(this._remainingNote);
            this.BodyPanel.Controls.Add(this._note);
            this.BodyPanel.Controls.Add(this._title);
            this.BodyPanel.Location = new System.Drawing.Point(170, 0);
            this.BodyPanel.Size = new System.Drawing.Size(514, 421);
            // 
            // _title
            // 
            this._title.Location = new System.Drawing.Point(14, 16);
            this._title.Name = "_title";
            this._title.Size = new System.Drawing.Size(482, 34);
            this._title.TabIndex = 1;
            this._title.Text = "#UI_NlmLostConnectionTitle";
            this._title.ThemeColor = new string[] {
        "PanelTitleText",
        "Text"};
            // 
            // _note
            // 
            this._note.Location = new System.Drawing.Point(16, 50);
            this._note.Name = "_note";
            this._note.Size = new System.Drawing.Size(482, 52);
            this._note.TabIndex = 1;
            this._note.Text = "#UI_NlmConnectNote";
            // 
            // _retryConnection
            // 
            this._retryConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._retryConnection.Location = new System.Drawing.Point(16, 169);
            this._retryConnection.Name = "_retryConnection";
            this._retryConnection.ShouldDrawFocus = false;
            this._retryConnection.Size = new System.Drawing.Size(482, 36);
            this._retryConnection.TabIndex = 2;
            this._retryConnection.Text = "#UI_RetryConnection";
            this._retryConnection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._retryConnection.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._retryConnection.UseVisualStyleBackColor = true;
            // 
            // _remainingNote
            // 
            this._remainingNote.Location = new System.Drawing.Point(16, 114);
            this._remainingNote.Name = "_remainingNote";
            this._remainingNote.Size = new System.Drawing.Size(482, 52);
            this._remainingNote.TabIndex = 1;
            this._remainingNote.Text = "#UI_NlmConnectNote";
            // 
            // ConnectionLostPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Name = "ConnectionLostPanel";
            this.BodyPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void LoadPanel(SecureLicenseContext context)
        {
            base.LoadPanel(context);
            _retryConnection.Image = ZaltaVex.Licensing.v5.Images.Go_png;
            _retryConnection.Click += (sender, e) =>
            {
                this.HandleReconnect();
            };
        }

        protected override void InitializePanel()
        {
            var closeButton = this.AddBottomButton("#UI_Close", 30);
            this.SuperForm.CancelButton =
                this.SuperForm.AcceptButton = closeButton;
            closeButton.Click += (sender, e) =>
            {
                this.Return(FormResult.OK);
            };

            NetworkLicenseClientLimit limit = this.Limit as NetworkLicenseClientLimit;
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(this.SuperForm.Context);
            // A disposed monitor reports TimeSpan.Zero here, which leads to the expired text
            // below.
            var deadLeft = monitor.DeadConnectionTimeoutRemaining;
            string timeString;
            // Under one minute the seconds are rounded, so 42.6 s shows 43. Otherwise whole
            // minutes are floored, so 5 min 50 s shows 5.
            if (deadLeft.TotalMinutes < 1)
                timeString = SR.GetString("M_SecondsLeft", Math.Round(deadLeft.TotalSeconds));
            else
                timeString = SR.GetString("M_MinutesLeft", Math.Floor(deadLeft.TotalMinutes));
            this._note.Text = SR.GetString("UI_NlmLostConnectionNote", this.SuperForm.Context.SupportInfo.Product);
            // Zero or negative time selects the expired message. Both messages receive the same
            // time string.
            if (deadLeft > TimeSpan.Zero)
                this._remainingNote.Text = SR.GetString("UI_NlmLostConnectionNoteRemaining", timeString);
            else
                this._remainingNote.Text = SR.GetString("UI_NlmLostConnectionNoteExpired", timeString);
        }

        protected override void UpdateFromTheme()
        {
            base.UpdateFromTheme();
            this._title.Font = this.SuperForm.TitleFont;
            this._note.Font = this.SuperForm.MediumFont;
            this._remainingNote.Font = this.SuperForm.MediumFont;
            this._retryConnection.Font = this.SuperForm.MediumFont;
        }

        protected virtual void HandleReconnect()
        {
            var limit = this.Limit as ISuperFormLimit;
            // Opens the CONNECT page on top of this one, and HandleReconnectResult receives its
            // outcome.
            this.ShowPage(limit, "CONNECT", this.HandleReconnectResult, true);
        }


        /// <summary>
        /// Only a successful reconnect closes this page with OK. Any other result leaves the
        /// lost-connection page in place so the user can retry or close.
        /// </summary>
        void HandleReconnectResult(FormResult result)
        {
            switch (result)
            {
                case FormResult.OK:
                    this.Return(FormResult.OK);
                    break;
                default:
                    break;
            }
        }
    }
}
