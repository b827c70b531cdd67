// Stand-in for the licensing vendor's core (ZaltaVex.Licensing.v5): the pages of licence forms (SplitPanel), their host form and the plain themed controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5.Controller;

namespace ZaltaVex.Licensing.v5 {
	/// <summary>
	/// A limit that owns pages of licence forms.
	/// </summary>
	public interface ISuperFormLimit {
		/// <summary>
		/// Creates the page with the given id, or null if the limit has no such page.
		/// </summary>
		SplitPanel CreatePanel(string pageId);
	}

	[Serializable]
	public abstract class SuperFormLimit : Limit, ISuperFormLimit {
		public virtual SplitPanel CreatePanel(string pageId) {
			return null;
		}
	}

	[Flags]
	public enum MessageBoxExOptions {
		None = 0,
		UseTitleDetails = 1,
		MakeSummaryGeneric = 2,
		UseSharedTitle = 4,
		UseSharedMessage = 8,
		ForceCenterParent = 16
	}

	public enum ThemeFont {
		FormFont,
		Medium,
		MediumBold,
		Big
	}

	/// <summary>
	/// Texts of the forms: "#id" or a bare id is looked up in the "Strings" resources of the limit's assembly, then in the core's own texts.
	/// </summary>
	static class Texts {
		static readonly Regex IdPattern = new Regex(@"^#?(E|M|W|UI)_[A-Za-z]+$");

		public static string Resolve(Limit limit, string text) {
			if (text == null || !IdPattern.IsMatch(text)) {
				return text;
			}
			return CoreText.Format(limit != null ? limit.GetType().Assembly : null, text.TrimStart('#'));
		}

		public static void ResolveAll(Limit limit, Control control) {
			if (control.Text.StartsWith("#")) {
				control.Text = Resolve(limit, control.Text);
			}
			ListView list = control as ListView;
			if (list != null) {
				foreach (ColumnHeader column in list.Columns) {
					column.Text = Resolve(limit, column.Text);
				}
			}
			foreach (Control child in control.Controls) {
				ResolveAll(limit, child);
			}
		}
	}

	static class Theme {
		public static readonly Font FormFont = new Font(FontFamily.GenericSansSerif, 9f);
		public static readonly Font Medium = new Font(FontFamily.GenericSansSerif, 10f);
		public static readonly Font MediumBold = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
		public static readonly Font Big = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
		static readonly Dictionary<string, Color> Colors = new Dictionary<string, Color> {
			{ "PanelTitleText", Color.FromArgb(0, 51, 102) },
			{ "Text", SystemColors.ControlText }
		};

		public static Font GetFont(ThemeFont font) {
			switch (font) {
				case ThemeFont.Medium:
					return Medium;
				case ThemeFont.MediumBold:
					return MediumBold;
				case ThemeFont.Big:
					return Big;
				default:
					return FormFont;
			}
		}

		public static Color GetColor(string[] names, Color fallback) {
			if (names != null) {
				foreach (string name in names) {
					Color color;
					if (Colors.TryGetValue(name, out color)) {
						return color;
					}
				}
			}
			return fallback;
		}
	}

	public class ThemeLabel : Label {
		private ThemeFont _themeFont;

		public ThemeFont ThemeFont {
			get { return this._themeFont; }
			set {
				this._themeFont = value;
				this.Font = Theme.GetFont(value);
			}
		}
	}

	public class ShadowLabel : ThemeLabel {
		private string[] _themeColor;

		public string[] ThemeColor {
			get { return this._themeColor; }
			set {
				this._themeColor = value;
				this.ForeColor = Theme.GetColor(value, this.ForeColor);
			}
		}
	}

	public class SkinnedPanel : Panel {
		private bool _paintFakeBackground;

		/// <summary>
		/// Gets or sets whether the panel paints a framed background of its own.
		/// </summary>
		public bool PaintFakeBackground {
			get { return this._paintFakeBackground; }
			set {
				this._paintFakeBackground = value;
				this.BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
				this.Invalidate();
			}
		}
	}

	public class SkinnedButton : Button {
		public bool ShouldDrawFocus { get; set; }

		protected override bool ShowFocusCues {
			get { return this.ShouldDrawFocus && base.ShowFocusCues; }
		}
	}

	/// <summary>
	/// A text box that takes only what its mask allows: '#' a digit, '9' a digit or nothing, any other character itself.
	/// </summary>
	public class PromptMaskedEdit : TextBox {
		public char DefaultPromptCharacter { get; set; }

		public string Mask { get; set; }

		public string Prompt { get; set; }

		protected override void OnKeyPress(KeyPressEventArgs e) {
			base.OnKeyPress(e);
			if (string.IsNullOrEmpty(this.Mask) || char.IsControl(e.KeyChar)) {
				return;
			}
			int at = this.SelectionStart;
			if (at >= this.Mask.Length) {
				e.Handled = true;
				return;
			}
			char m = this.Mask[at];
			e.Handled = (m == '#' || m == '9') ? !char.IsDigit(e.KeyChar) : e.KeyChar != m;
		}
	}

	public static class Images {
		private static Image _go;

		/// <summary>
		/// A green arrow pointing right.
		/// </summary>
		public static Image Go_png {
			get {
				if (_go == null) {
					Bitmap bitmap = new Bitmap(24, 24);
					using (Graphics g = Graphics.FromImage(bitmap)) {
						g.SmoothingMode = SmoothingMode.AntiAlias;
						g.FillEllipse(Brushes.ForestGreen, 1, 1, 22, 22);
						g.FillPolygon(Brushes.White, new[] { new Point(9, 6), new Point(18, 12), new Point(9, 18) });
					}
					_go = bitmap;
				}
				return _go;
			}
		}
	}

	/// <summary>
	/// One page of a licence form: a side panel, a body panel and a row of bottom buttons.
	/// </summary>
	public class SplitPanel : UserControl {
		private readonly FlowLayoutPanel _buttons;

		public SplitPanel(Limit limit) {
			this.Limit = limit;
			this.SidePanel = new SkinnedPanel();
			this.BodyPanel = new SkinnedPanel();
			this._buttons = new FlowLayoutPanel();
			this._buttons.FlowDirection = FlowDirection.RightToLeft;
			this._buttons.Dock = DockStyle.Bottom;
			this._buttons.Height = 40;
			this.SidePanel.BackColor = Color.FromArgb(0, 51, 102);
			this.Controls.Add(this.SidePanel);
			this.Controls.Add(this.BodyPanel);
			this.Controls.Add(this._buttons);
			this.Size = new Size(684, 461);
		}

		public Limit Limit { get; private set; }

		public SkinnedPanel SidePanel { get; private set; }

		public SkinnedPanel BodyPanel { get; private set; }

		public SuperForm SuperForm { get; internal set; }

		internal void Open(SecureLicenseContext context) {
			this.InitializePanel();
			this.LoadPanel(context);
			this.UpdateFromTheme();
			Texts.ResolveAll(this.Limit, this);
		}

		protected virtual void InitializePanel() {
		}

		protected virtual void LoadPanel(SecureLicenseContext context) {
		}

		protected virtual void UpdateFromTheme() {
			this.Font = Theme.FormFont;
		}

		protected Button AddBottomButton(string text) {
			return this.AddBottomButton(text, 0);
		}

		/// <summary>
		/// Adds a button to the bottom row (right to left), the given gap after it.
		/// </summary>
		protected Button AddBottomButton(string text, int gap) {
			SkinnedButton button = new SkinnedButton();
			button.Text = Texts.Resolve(this.Limit, text);
			button.AutoSize = true;
			button.Margin = new Padding(3, 6, 3 + gap, 6);
			this._buttons.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Ends this page with a result: back to the page that showed it, or the form closes.
		/// </summary>
		protected void Return(FormResult result) {
			if (this.InvokeRequired) {
				this.BeginInvoke(new Action<FormResult>(this.Return), result);
				return;
			}
			this.SuperForm.Return(this, result);
		}

		/// <summary>
		/// Shows another page of a limit in this form; its result goes to the callback. With returnHere, this page comes back after it.
		/// </summary>
		protected void ShowPage(ISuperFormLimit limit, string pageId, Action<FormResult> callback, bool returnHere) {
			SplitPanel page = limit.CreatePanel(pageId);
			if (page == null) {
				throw new ArgumentException(CoreText.Format("E_UnknownPage"), "pageId");
			}
			this.SuperForm.ShowPage(page, returnHere ? this : null, callback);
		}

		protected DialogResult ShowMessageBox(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) {
			if (this.InvokeRequired) {
				return (DialogResult)this.Invoke(new Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>(this.ShowMessageBox), message, title, buttons, icon);
			}
			return MessageBoxEx.Show(this.FindForm(), Texts.Resolve(this.Limit, message), Texts.Resolve(this.Limit, title), buttons);
		}

		protected DialogResult ShowException(string title, Exception exception, string summary) {
			return this.ShowException(title, exception, summary, MessageBoxExOptions.None, MessageBoxButtons.OK);
		}

		/// <summary>
		/// Shows an error: the summary (or a generic one), then the exception's message.
		/// </summary>
		protected DialogResult ShowException(string title, Exception exception, string summary, MessageBoxExOptions options, MessageBoxButtons buttons) {
			string text = exception.Message;
			if ((options & MessageBoxExOptions.MakeSummaryGeneric) != 0 || summary == null) {
				summary = CoreText.Format("M_ErrorSummary");
			}
			else {
				summary = Texts.Resolve(this.Limit, summary);
			}
			if ((options & MessageBoxExOptions.UseTitleDetails) != 0 && title == null) {
				title = exception.GetType().Name;
			}
			return this.ShowMessageBox(summary + Environment.NewLine + Environment.NewLine + text, title, buttons, MessageBoxIcon.Error);
		}
	}

	/// <summary>
	/// The core's message box: a small modal form with the message and its buttons.
	/// </summary>
	public class MessageBoxEx : Form {
		private MessageBoxEx(string message, string title, MessageBoxButtons buttons) {
			this.Text = title ?? string.Empty;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = this.MaximizeBox = false;
			this.ClientSize = new Size(420, 150);
			Label label = new Label { Text = message, Dock = DockStyle.Fill, Padding = new Padding(12) };
			FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
			this.Controls.Add(label);
			this.Controls.Add(row);
			this.Message = message;
			switch (buttons) {
				case MessageBoxButtons.OKCancel:
					this.AddButton(row, "Cancel", DialogResult.Cancel);
					this.AddButton(row, "OK", DialogResult.OK);
					break;
				case MessageBoxButtons.YesNo:
					this.AddButton(row, "No", DialogResult.No);
					this.AddButton(row, "Yes", DialogResult.Yes);
					break;
				default:
					this.AddButton(row, "OK", DialogResult.OK);
					break;
			}
		}

		public string Message { get; private set; }

		private void AddButton(FlowLayoutPanel row, string text, DialogResult result) {
			Button button = new Button { Text = text, DialogResult = result };
			row.Controls.Add(button);
			if (result == DialogResult.Cancel || result == DialogResult.No || this.CancelButton == null) {
				this.CancelButton = button;
			}
			this.AcceptButton = button;
		}

		public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons) {
			using (MessageBoxEx box = new MessageBoxEx(message, title, buttons)) {
				return owner != null ? box.ShowDialog(owner) : box.ShowDialog();
			}
		}
	}
}

namespace ZaltaVex.Licensing.v5.Controller {
	/// <summary>
	/// The form that hosts the pages of a licence form and gives its result.
	/// </summary>
	public class SuperForm : Form {
		private readonly Stack<Frame> _shown = new Stack<Frame>();
		private SplitPanel _page;

		private struct Frame {
			public SplitPanel Previous;
			public SplitPanel Page;
			public Action<FormResult> Callback;
			public IButtonControl Accept;
			public IButtonControl Cancel;
		}

		public SuperForm(SecureLicenseContext context) {
			this.Context = context;
			this.Result = FormResult.Cancel;
			this.TitleFont = Theme.Big;
			this.MediumFont = Theme.Medium;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.MinimizeBox = this.MaximizeBox = false;
			this.ClientSize = new Size(684, 461);
			this.Text = context.SupportInfo.Product;
		}

		public SecureLicenseContext Context { get; private set; }

		public Font TitleFont { get; set; }

		public Font MediumFont { get; set; }

		public FormResult Result { get; private set; }

		public SplitPanel CurrentPage {
			get { return this._page; }
		}

		/// <summary>
		/// Shows the limit's page in a new form and waits for its result; Failure if the limit has no such page.
		/// </summary>
		public static FormResult ShowPageDialog(ISuperFormLimit limit, string pageId, SecureLicenseContext context) {
			if (limit == null) {
				throw new ArgumentNullException("limit");
			}
			SplitPanel page = limit.CreatePanel(pageId);
			if (page == null) {
				return FormResult.Failure;
			}
			using (SuperForm form = new SuperForm(context)) {
				form.ShowPage(page, null, null);
				form.ShowDialog();
				return form.Result;
			}
		}

		internal void ShowPage(SplitPanel page, SplitPanel previous, Action<FormResult> callback) {
			if (this._page != null) {
				if (previous == this._page) {
					this._page.Visible = false;
				}
				else {
					this.Controls.Remove(this._page);
					this._page.Dispose();
				}
			}
			this._shown.Push(new Frame { Previous = previous, Page = page, Callback = callback, Accept = this.AcceptButton, Cancel = this.CancelButton });
			this._page = page;
			page.SuperForm = this;
			page.Location = Point.Empty;
			this.Controls.Add(page);
			page.Open(this.Context);
		}

		internal void Return(SplitPanel page, FormResult result) {
			if (this._shown.Count == 0 || this._shown.Peek().Page != page) {
				return;
			}
			Frame frame = this._shown.Pop();
			if (frame.Previous != null) {
				this.Controls.Remove(page);
				page.Dispose();
				this._page = frame.Previous;
				this._page.Visible = true;
				this.AcceptButton = frame.Accept;
				this.CancelButton = frame.Cancel;
			}
			else {
				this.Result = result;
				this.Close();
			}
			if (frame.Callback != null) {
				frame.Callback(result);
			}
		}
	}
}
