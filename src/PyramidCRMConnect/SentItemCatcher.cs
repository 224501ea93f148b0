/*
 * Watches the Sent Items folder and, once armed with a subject, copies the next matching sent mail
 * to Pyramid and can delete it afterwards. Activate arms it, Cancel disarms it, and the ItemAdd
 * handler disarms it on the first match. Unhook removes the event subscription.
 */
using System;

namespace PyramidCRMConnect
{
    class SentItemCatcher
    {
        OutlookAddin outlookAddin;

        public bool active;
        string subject;
        bool deleteAfterSubmit;

        /// <summary>
        /// Kept in a field so that the same Items object that carries the subscription can be
        /// unhooked later.
        /// </summary>
        Outlook9.Items sentMailFolderItems;

        IntPtr parentWindow;

        internal SentItemCatcher(OutlookAddin outlookAddin, Outlook9.MAPIFolder sentMailFolder)
        {
            this.outlookAddin = outlookAddin;
            sentMailFolderItems = sentMailFolder.Items;
            sentMailFolderItems.ItemAdd += SentItemAdd;
        }

        internal void Unhook()
        {
            sentMailFolderItems.ItemAdd -= SentItemAdd;
        }

        internal void Activate(IntPtr parentWindow, string subject, bool deleteAfterSubmit)
        {
            this.parentWindow = parentWindow;
            this.subject = subject;
            this.deleteAfterSubmit = deleteAfterSubmit;

            active = true;
        }

        internal void Cancel()
        {
            active = false;

            parentWindow = IntPtr.Zero;
        }

        internal void SentItemAdd(object item)
        {
            try
            {
                if (!active) return;

                Outlook9.MailItem mailItem = (Outlook9.MailItem)item;
                // A null or empty subject on both sides counts as a match, so a mail sent without
                // a subject matches an empty expected subject.
                if (mailItem.Subject == subject || (string.IsNullOrEmpty(mailItem.Subject) && string.IsNullOrEmpty(subject)))
                {
                    // Cleared before the copy, so a copy that fails still leaves the catcher
                    // disarmed, and a later sent mail is not caught.
                    active = false;

                    outlookAddin.CopyItemToPyramid(parentWindow, mailItem);

                    // The mail is deleted only after the copy has returned without throwing.
                    if (deleteAfterSubmit) mailItem.Delete();
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
        }
    }
}
