using System.Windows.Forms;
using PyramidCRMConnect.Properties;

namespace PyramidCRMConnect
{
    internal class MailComposeCommandBar : InspectorCommandBar
    {
        Control threadMarshaler;
        bool needsThreadMarshaling = false;

        internal MailComposeCommandBar(Outlook9.Inspector inspector, OutlookAddin outlookAddin)
            : base(inspector, outlookAddin)
        {
        }
    }
}
