using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
	partial class BootedPanel
	{
		private ShadowLabel _note;
		private SkinnedPanel _optionsPanel;
		private ThemeLabel _message;
		private ThemeLabel _messageLabel;
		private ShadowLabel _title;

		private void InitializeComponent()
		{
            _title = new ShadowLabel();
            _note = new ShadowLabel();
            _optionsPanel = new SkinnedPanel();
            _message = new ThemeLabel();
            _messageLabel = new ThemeLabel();
            this.BodyPanel.SuspendLayout();
            this._optionsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // SidePanel
            // 
            this.SidePanel.Location = new System.Drawing.Point(0, 0);
            this.SidePanel.Size = new System.Drawing.Size(170, 421);
            // 
            // BodyPanel
            // 
            this.BodyPanel.Controls.Add(this._optionsPanel);
            this.BodyPanel.Controls.Add(this._note);
            this.BodyPanel.Controls.Add(this._title);
            this.BodyPanel.Location = new System.Drawing.Point(170, 0);
            this.BodyPanel.Size = new System.Drawing.Size(514, 421);
            // 
            // _title
            // 
            this._title.AutoEllipsis = true;
            this._title.Location = new System.Drawing.Point(14, 16);
            this._title.Name = "_title";
            this._title.Size = new System.Drawing.Size(482, 34);
            this._title.TabIndex = 1;
            this._title.Text = "#UI_NlmBootedTitle";
            this._title.ThemeColor = new string[] {
        "PanelTitleText",
        "Text"};
            this._title.ThemeFont = ThemeFont.Big;
            // 
            // _note
            // 
            this._note.Location = new System.Drawing.Point(16, 50);
            this._note.Name = "_note";
            this._note.Size = new System.Drawing.Size(482, 55);
            this._note.TabIndex = 1;
            this._note.Text = "#UI_NlmBootedNote";
            this._note.ThemeFont = ThemeFont.Medium;
            // 
            // _optionsPanel
            // 
            this._optionsPanel.BackgroundImageLayout = ImageLayout.None;
            this._optionsPanel.Controls.Add(this._message);
            this._optionsPanel.Controls.Add(this._messageLabel);
            this._optionsPanel.Location = new System.Drawing.Point(13, 109);
            this._optionsPanel.Name = "_optionsPanel";
            this._optionsPanel.PaintFakeBackground = true;
            this._optionsPanel.Size = new System.Drawing.Size(488, 280);
            this._optionsPanel.TabIndex = 3;
            // 
            // _message
            // 
            this._message.Location = new System.Drawing.Point(15, 39);
            this._message.Name = "_message";
            this._message.Size = new System.Drawing.Size(458, 223);
            this._message.TabIndex = 1;
            this._message.ThemeFont = ThemeFont.Medium;
            // 
            // _messageLabel
            // 
            this._messageLabel.Location = new System.Drawing.Point(15, 15);
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.Size = new System.Drawing.Size(458, 24);
            this._messageLabel.TabIndex = 1;
            this._messageLabel.Text = "#UI_AdministratorMessage";
            this._messageLabel.ThemeFont = ThemeFont.MediumBold;
            // 
            // BootedPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Name = "BootedPanel";
            this.BodyPanel.ResumeLayout(false);
            this._optionsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
