/*
 * Adds a command bar with four buttons to an Outlook compose window. Three buttons pick recipients
 * from Pyramid contacts, customers or staff, and the fourth sends the mail and copies it to
 * Pyramid. Each handler first asks the add-in to make sure a session is logged in and does nothing
 * if that fails. Any exception is shown in a message box instead of reaching Outlook.
 */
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
            // Each button gets a Swedish and an English caption and the handler that runs when it
            // is clicked.
            AddButton(controls, Text("Kontakt", "Contact"), PickContactHandler);
            AddButton(controls, Text("Kund", "Customer"), PickCustomerHandler);
            AddButton(controls, Text("Personal", "Staff"), PickStaffHandler);
            AddButton(controls, Text("Skicka och kopiera", "Send and copy"), SendAndCopyHandler);
        }

        void PickContactHandler(Office9.CommandBarButton button, ref bool cancelDefault)
        {
            PickTo(outlookAddin.PickContact);
        }

        void PickCustomerHandler(Office9.CommandBarButton button, ref bool cancelDefault)
        {
            PickTo(outlookAddin.PickCustomer);
        }

        void PickStaffHandler(Office9.CommandBarButton button, ref bool cancelDefault)
        {
            PickTo(outlookAddin.PickStaff);
        }

        /// <summary>
        /// Hämtar mottagare ur Pyramid till Till-raden.
        /// </summary>
        void PickTo(System.Action<Outlook9.Inspector, int> pick)
        {
            try
            {
                if (outlookAddin.MakeSureIsLoggedIn())
                    pick(inspector, 1);
            }
            catch (System.Exception ex)
            {
                ExceptionBox.Show(ex, outlookAddin.OutlookVersionString);
            }
        }

        void SendAndCopyHandler(Office9.CommandBarButton button, ref bool cancelDefault)
        {
            try
            {
                if (outlookAddin.MakeSureIsLoggedIn())
                {
                    // This stays Zero when Outlook has no explorer window open, and SendAndCopy
                    // then receives no parent window.
                    System.IntPtr formParent = System.IntPtr.Zero;
                    if (inspector.Application.ActiveExplorer() != null)
                        formParent = ((IOleWindow)inspector.Application.ActiveExplorer()).GetWindow();

                    // The cast fails for an item that is not a mail item, and that exception is
                    // caught and shown below.
                    outlookAddin.SendAndCopy(formParent, (Outlook9.MailItem)inspector.CurrentItem);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionBox.Show(ex, outlookAddin.OutlookVersionString);
            }
        }
    }
}
