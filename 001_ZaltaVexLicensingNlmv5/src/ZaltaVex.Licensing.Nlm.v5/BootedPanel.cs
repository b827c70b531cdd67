/*
 * Tells the user that this client lost its network license. The note names the product, and the
 * message area shows the reason the limit's monitor recorded. Its single Close button is both the
 * accept and the cancel button, and it returns OK.
 */
using System.Text;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Nlm.v5
{
	public partial class BootedPanel : SplitPanel
	{

        public BootedPanel(NetworkLicenseClientLimit limit) : base(limit) 
        {
            InitializeComponent();
        }

        protected override void LoadPanel(SecureLicenseContext context)
        {
            base.LoadPanel(context);

            NetworkLicenseClientLimit limit = Limit as NetworkLicenseClientLimit;
            // There is no null check on the monitor here, so GetMonitor must return one for this
            // context.
            NetworkLicenseClientMonitor monitor = limit.GetMonitor(context);

            _note.Text = SR.GetString("UI_NlmBootedNote", this.SuperForm.Context.SupportInfo.Product);
            _message.Text = monitor.LostLicenseReason.Reason;
        }

        protected override void InitializePanel()
        {
            var ok = this.AddBottomButton("#UI_Close", 30);
            this.SuperForm.CancelButton = ok;
            this.SuperForm.AcceptButton = ok;
            ok.Click += (sender, e) => this.Return(FormResult.OK);
        }
    }
}
