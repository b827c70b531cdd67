/*
 * Builds the dialog page for checking a network license back in. The body holds a title and a
 * note, and the bottom row gets Cancel and Check In buttons. Pressing Check In asks the limit's
 * monitor for a silent check-in. The page closes with OK on success, or shows the error and stays
 * open.
 */
using System;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
    /// <summary>
    /// Represents the panel that checks a network license back in.
    /// </summary>
    public class CheckinPanel : SplitPanel
    {
        private ShadowLabel _note;
        private ShadowLabel _title;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckinPanel"/> class.
        /// </summary>
        public CheckinPanel(NetworkLicenseClientLimit limit)
            : base(limit)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this._title = new ZaltaVex.Licensing.v5.ShadowLabel();
            this._note = new ZaltaVex.Licensing.v5.ShadowLabel();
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
            this._title.Text = "#UI_NlmCheckinTitle";
            this._title.ThemeColor = new string[] {
        "PanelTitleText",
        "Text"};
            // 
            // _note
            // 
            this._note.Location = new System.Drawing.Point(16, 50);
            this._note.Name = "_note";
            this._note.Size = new System.Drawing.Size(482, 98);
            this._note.TabIndex = 1;
            this._note.Text = "#UI_NlmCheckinNote";
            // 
            // CheckinPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Name = "CheckinPanel";
            this.BodyPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void LoadPanel(ZaltaVex.Licensing.v5.SecureLicenseContext context)
        {
        }
        
        protected override void InitializePanel()
        {
            var cancelButton = this.AddBottomButton("#UI_Cancel", 30);
            // Cancel is registered as the form's cancel button and Check In, below, as its accept
            // button. Cancel closes the page with FormResult.Cancel and leaves the license checked
            // out.
            this.SuperForm.CancelButton = cancelButton;
            cancelButton.Click += (sender, e) =>
            {
                this.Return(FormResult.Cancel);
            };

            var acceptButton = this.AddBottomButton("#UI_Checkin");
            this.SuperForm.AcceptButton = acceptButton;
            acceptButton.Click += (sender, e) =>
            {
                this.HandleCheckin();
            };
        }

        protected override void UpdateFromTheme()
        {
            base.UpdateFromTheme();
            this._title.Font = this.SuperForm.TitleFont;
            this._note.Font = this.SuperForm.MediumFont;
        }

        protected virtual void HandleCheckin()
        {
            // Limit is expected to be the NetworkLicenseClientLimit given to the constructor,
            // since the monitor is fetched from it for the form's context.
            NetworkLicenseClientLimit limit = this.Limit as NetworkLicenseClientLimit;
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(this.SuperForm.Context);
            try
            {
                // Passing true makes the monitor call the client's Checkin directly and reset
                // CheckedOutUntil to DateTime.MinValue instead of showing the CHECKIN form.
                monitor.Checkin(true);
                this.Return(FormResult.OK);
            }
            catch (NetworkLicenseException nle)
            {
                // Licensing errors are shown with title details and a single OK button; any other
                // exception goes to the plain overload. The page stays open either way, so the
                // user can retry or cancel.
                this.ShowException(null, nle, null, MessageBoxExOptions.UseTitleDetails, MessageBoxButtons.OK);
            }
            catch (Exception e)
            {
                this.ShowException(null, e, null);
            }
        }
    }
}
