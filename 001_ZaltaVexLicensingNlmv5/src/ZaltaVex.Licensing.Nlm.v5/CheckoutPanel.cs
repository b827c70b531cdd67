/*
 * Shows a checkout step where the user picks a check-in date and gives a reason, then checks out a
 * network license through the limit's monitor. LoadPanel sets the default date. InitializePanel
 * adds the Cancel and Checkout buttons. HandleCheckout returns OK only when Checkout succeeds;
 * otherwise it shows the error and leaves the panel open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;
namespace ZaltaVex.Licensing.Nlm.v5 {
	public class CheckoutPanel : SplitPanel {
		ShadowLabel _note;
		SkinnedPanel _checkoutGroup;
		ShadowLabel _title;
		DateTimePicker _checkinPicker;
		TextBox _reasonText;
		ThemeLabel _reasonLabel;
		ThemeLabel _checkinLabel;

		public CheckoutPanel(NetworkLicenseClientLimit limit) : base(limit) {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this._title = new ZaltaVex.Licensing.v5.ShadowLabel();
			this._note = new ZaltaVex.Licensing.v5.ShadowLabel();
			this._checkoutGroup = new ZaltaVex.Licensing.v5.SkinnedPanel();
			this._checkinPicker = new System.Windows.Forms.DateTimePicker();
			this._reasonText = new System.Windows.Forms.TextBox();
			this._reasonLabel = new ZaltaVex.Licensing.v5.ThemeLabel();
			this._checkinLabel = new ZaltaVex.Licensing.v5.ThemeLabel();
			this.BodyPanel.SuspendLayout();
			this._checkoutGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// SidePanel
			// 
			this.SidePanel.Location = new System.Drawing.Point(0, 0);
			this.SidePanel.Size = new System.Drawing.Size(170, 421);
			// 
			// BodyPanel
			// 
			this.BodyPanel.Controls.Add(this._checkoutGroup);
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
			this._title.Text = "#UI_NlmCheckoutTitle";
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
			this._note.Text = "#UI_NlmCheckoutNote";
			// 
			// _checkoutGroup
			// 
			this._checkoutGroup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this._checkoutGroup.Controls.Add(this._checkinPicker);
			this._checkoutGroup.Controls.Add(this._reasonText);
			this._checkoutGroup.Controls.Add(this._reasonLabel);
			this._checkoutGroup.Controls.Add(this._checkinLabel);
			this._checkoutGroup.Location = new System.Drawing.Point(13, 150);
			this._checkoutGroup.Name = "_checkoutGroup";
			this._checkoutGroup.PaintFakeBackground = true;
			this._checkoutGroup.Size = new System.Drawing.Size(488, 219);
			this._checkoutGroup.TabIndex = 2;
			// 
			// _checkinPicker
			// 
			this._checkinPicker.Location = new System.Drawing.Point(15, 35);
			this._checkinPicker.Name = "_checkinPicker";
			this._checkinPicker.Size = new System.Drawing.Size(200, 23);
			this._checkinPicker.TabIndex = 3;
			// 
			// _reasonText
			// 
			this._reasonText.Location = new System.Drawing.Point(15, 91);
			this._reasonText.Multiline = true;
			this._reasonText.Name = "_reasonText";
			this._reasonText.Size = new System.Drawing.Size(458, 111);
			this._reasonText.TabIndex = 2;
			// 
			// _reasonLabel
			// 
			this._reasonLabel.AutoSize = true;
			this._reasonLabel.Location = new System.Drawing.Point(15, 70);
			this._reasonLabel.Name = "_reasonLabel";
			this._reasonLabel.Size = new System.Drawing.Size(209, 15);
			this._reasonLabel.TabIndex = 1;
			this._reasonLabel.Text = "Why are you checking out the license?";
			this._reasonLabel.ThemeFont = ZaltaVex.Licensing.v5.ThemeFont.FormFont;
			// 
			// _checkinLabel
			// 
			this._checkinLabel.AutoSize = true;
			this._checkinLabel.Location = new System.Drawing.Point(15, 15);
			this._checkinLabel.Name = "_checkinLabel";
			this._checkinLabel.Size = new System.Drawing.Size(218, 15);
			this._checkinLabel.TabIndex = 1;
			this._checkinLabel.Text = "When will you be done with the license?";
			this._checkinLabel.ThemeFont = ZaltaVex.Licensing.v5.ThemeFont.FormFont;
			// 
			// CheckoutPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Name = "CheckoutPanel";
			this.BodyPanel.ResumeLayout(false);
			this._checkoutGroup.ResumeLayout(false);
			this._checkoutGroup.PerformLayout();
			this.ResumeLayout(false);

		}

		protected override void LoadPanel(SecureLicenseContext context) {
			base.LoadPanel(context);

			// The default is three days from the current local time, so loading on the 10th at
			// 14:00 gives the 13th at 14:00. It is reset on each load.
			this._checkinPicker.Value = DateTime.Now.AddDays(3);
		}

		protected override void InitializePanel() {
			Button button = base.AddBottomButton("#UI_Cancel", 30);
			SuperForm.CancelButton = button;
			button.Click += delegate(object sender, EventArgs e) {
				Return(FormResult.Cancel);
			};

			button = base.AddBottomButton("#UI_Checkout");
			SuperForm.AcceptButton = button;
			button.Click += delegate(object sender, EventArgs e) {
				HandleCheckout();
			};
		}

		protected override void UpdateFromTheme() {
			base.UpdateFromTheme();

			this._title.Font = this.SuperForm.TitleFont;
			this._note.Font = this.SuperForm.MediumFont;
		}

		protected virtual void HandleCheckout() {
			// The constructor takes a NetworkLicenseClientLimit, so Limit is expected to be that
			// type here.
			NetworkLicenseClientLimit limit = this.Limit as NetworkLicenseClientLimit;
			NetworkLicenseClientMonitor monitor = limit.GetMonitor(base.SuperForm.Context);

			try {
				monitor.Checkout(this._checkinPicker.Value, this._reasonText.Text);
				Return(FormResult.OK);
			} catch (NetworkLicenseException ex) {
				ShowException(null, ex, null, MessageBoxExOptions.MakeSummaryGeneric, MessageBoxButtons.OK);
			} catch (Exception ex) {
				ShowException(null, ex, null, MessageBoxExOptions.UseSharedTitle | MessageBoxExOptions.UseSharedMessage | MessageBoxExOptions.ForceCenterParent, MessageBoxButtons.OK);
			}
		}
	}
}
