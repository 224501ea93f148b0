/*
 * Builds the add-in's own toolbar in an Outlook inspector, but only for Outlook versions below 12.
 * An unsent mail gets the compose bar and any other item gets the copy-to-Pyramid bar.
 */
using Outlook9;

namespace PyramidCRMConnect
{
	/// <summary>
	/// Pyramids verktygsrad i en inspektor, för Outlook före 2007 (därefter sköter ribbon inspektorerna).
	/// </summary>
	abstract class InspectorCommandBar : CommandBarBase
	{
		protected Inspector inspector;

		protected Office9.CommandBarControls controls;

		protected InspectorCommandBar(Inspector inspector, OutlookAddin outlookAddin)
			: base(outlookAddin)
		{
			this.inspector = inspector;
			controls = CreateOwnBar(inspector.CommandBars, false);
		}

		internal static void CreateCommandBarWrapper(Inspector inspector, OutlookAddin outlookAddin)
		{
			if (outlookAddin.OutlookVersion >= 12)
				return;

			// An item that is not a MailItem, such as a task, gives null here and so gets the copy
			// bar.
			MailItem mail = inspector.CurrentItem as MailItem;
			if (mail != null && !mail.Sent)
				new MailComposeCommandBar(inspector, outlookAddin);
			else
				new CopyToPyramidCommandBar(inspector, outlookAddin);
		}
	}
}
