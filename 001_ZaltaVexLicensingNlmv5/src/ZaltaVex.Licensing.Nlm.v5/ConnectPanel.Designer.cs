using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
	partial class ConnectPanel
	{
		private SkinnedPanel _optionsPanel;
		private ShadowLabel _note;
		private ThemeLabel _serverAddressLabel;
		private ProgressBar _searchingProgress;
		private SkinnedButton _search;
		private ThemeLabel _portLabel;
		private PromptMaskedEdit _portText;
		private SkinnedPanel _connectionListGroup;
		private ListView _serverList;
		private ColumnHeader _nameHeader;
		private ColumnHeader _portHeader;
		private TextBox _serverAddress;
		private ShadowLabel _title;
		private Button _connect;

		private void InitializeComponent()
		{
            _title = new ShadowLabel();
            _optionsPanel = new SkinnedPanel();
            _serverAddress = new TextBox();
            _portText = new PromptMaskedEdit();
            _portLabel = new ThemeLabel();
            _serverAddressLabel = new ThemeLabel();
            _searchingProgress = new ProgressBar();
            _search = new SkinnedButton();
            _note = new ShadowLabel();
            _connectionListGroup = new SkinnedPanel();
            _serverList = new ListView();
            _nameHeader = new ColumnHeader();
            _portHeader = new ColumnHeader();
            this.BodyPanel.SuspendLayout();
            this._optionsPanel.SuspendLayout();
            this._connectionListGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // SidePanel
            // 
            this.SidePanel.Location = new System.Drawing.Point(0, 0);
            this.SidePanel.Size = new System.Drawing.Size(170, 421);
            // 
            // BodyPanel
            // 
            this.BodyPanel.Controls.Add(this._connectionListGroup);
            this.BodyPanel.Controls.Add(this._optionsPanel);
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
            this._title.Text = "#UI_NlmConnectTitle";
            this._title.ThemeColor = new string[] {
        "PanelTitleText",
        "Text"};
            // 
            // _optionsPanel
            // 
            this._optionsPanel.BackgroundImageLayout = ImageLayout.None;
            this._optionsPanel.Controls.Add(this._serverAddress);
            this._optionsPanel.Controls.Add(this._portText);
            this._optionsPanel.Controls.Add(this._portLabel);
            this._optionsPanel.Controls.Add(this._serverAddressLabel);
            this._optionsPanel.Location = new System.Drawing.Point(13, 324);
            this._optionsPanel.Name = "_optionsPanel";
            this._optionsPanel.PaintFakeBackground = true;
            this._optionsPanel.Size = new System.Drawing.Size(488, 83);
            this._optionsPanel.TabIndex = 0;
            // 
            // _serverAddress
            // 
            this._serverAddress.Location = new System.Drawing.Point(110, 15);
            this._serverAddress.Name = "_serverAddress";
            this._serverAddress.Size = new System.Drawing.Size(363, 23);
            this._serverAddress.TabIndex = 1;
            this._serverAddress.Enter += new EventHandler(_serverAddress_Enter);
            // 
            // _portText
            // 
            this._portText.DefaultPromptCharacter = ' ';
            this._portText.Location = new System.Drawing.Point(110, 43);
            this._portText.Mask = "########";
            this._portText.Name = "_portText";
            this._portText.Prompt = "";
            this._portText.Size = new System.Drawing.Size(75, 23);
            this._portText.TabIndex = 3;
            this._portText.Enter += new EventHandler(_serverAddress_Enter);
            // 
            // _portLabel
            // 
            this._portLabel.AutoSize = true;
            this._portLabel.Location = new System.Drawing.Point(15, 47);
            this._portLabel.Name = "_portLabel";
            this._portLabel.Size = new System.Drawing.Size(52, 15);
            this._portLabel.TabIndex = 2;
            this._portLabel.Text = "#UI_Port";
            // 
            // _serverAddressLabel
            // 
            this._serverAddressLabel.AutoSize = true;
            this._serverAddressLabel.Location = new System.Drawing.Point(15, 17);
            this._serverAddressLabel.Name = "_serverAddressLabel";
            this._serverAddressLabel.Size = new System.Drawing.Size(104, 15);
            this._serverAddressLabel.TabIndex = 0;
            this._serverAddressLabel.Text = "#UI_ServerAddress";
            // 
            // _searchingProgress
            // 
            this._searchingProgress.BackColor = System.Drawing.SystemColors.Window;
            this._searchingProgress.Location = new System.Drawing.Point(96, 18);
            this._searchingProgress.Maximum = 60;
            this._searchingProgress.Name = "_searchingProgress";
            this._searchingProgress.Size = new System.Drawing.Size(377, 18);
            this._searchingProgress.Step = 1;
            this._searchingProgress.TabIndex = 5;
            // 
            // _search
            // 
            this._search.Location = new System.Drawing.Point(15, 15);
            this._search.Name = "_search";
            this._search.ShouldDrawFocus = false;
            this._search.Size = new System.Drawing.Size(75, 25);
            this._search.TabIndex = 4;
            this._search.Text = "#UI_Search";
            this._search.UseVisualStyleBackColor = true;
            this._search.Click += new EventHandler(_search_Click);
            // 
            // _note
            // 
            this._note.Location = new System.Drawing.Point(16, 50);
            this._note.Name = "_note";
            this._note.Size = new System.Drawing.Size(482, 103);
            this._note.TabIndex = 1;
            this._note.Text = "#UI_NlmConnectNote";
            // 
            // _connectionListGroup
            // 
            this._connectionListGroup.BackgroundImageLayout = ImageLayout.None;
            this._connectionListGroup.Controls.Add(this._serverList);
            this._connectionListGroup.Controls.Add(this._searchingProgress);
            this._connectionListGroup.Controls.Add(this._search);
            this._connectionListGroup.Location = new System.Drawing.Point(13, 155);
            this._connectionListGroup.Name = "_connectionListGroup";
            this._connectionListGroup.PaintFakeBackground = true;
            this._connectionListGroup.Size = new System.Drawing.Size(488, 160);
            this._connectionListGroup.TabIndex = 2;
            // 
            // _serverList
            // 
            this._serverList.Columns.AddRange(new ColumnHeader[] {
            this._nameHeader,
            this._portHeader});
            this._serverList.FullRowSelect = true;
            this._serverList.HideSelection = false;
            this._serverList.Location = new System.Drawing.Point(15, 46);
            this._serverList.Name = "_serverList";
            this._serverList.Size = new System.Drawing.Size(458, 98);
            this._serverList.TabIndex = 6;
            this._serverList.UseCompatibleStateImageBehavior = false;
            this._serverList.View = View.Details;
            // 
            // _nameHeader
            // 
            this._nameHeader.Text = "#UI_Hostname";
            this._nameHeader.Width = 350;
            // 
            // _portHeader
            // 
            this._portHeader.Text = "#UI_Port";
            // 
            // ConnectPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Name = "ConnectPanel";
            this.BodyPanel.ResumeLayout(false);
            this._optionsPanel.ResumeLayout(false);
            this._optionsPanel.PerformLayout();
            this._connectionListGroup.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
