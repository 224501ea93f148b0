/*
 * Adds one button to an inspector's command bar that sends the inspector's current item to
 * Pyramid. The handler first requires a login through the add-in. It then passes the inspector's
 * own OLE window handle when it exposes one, and the foreground window otherwise. Any exception is
 * shown with the Outlook version.
 */
using System;
using Outlook9;
using Office9;
using System.Runtime.InteropServices;

namespace PyramidCRMConnect
{
	internal class CopyToPyramidCommandBar : InspectorCommandBar
	{
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		internal CopyToPyramidCommandBar( Inspector inspector, OutlookAddin outlookAddin ) : base( inspector, outlookAddin )
		{
			AddButton( controls, Text( "Kopiera till Pyramid", "Copy to Pyramid" ), CopyToPyramidHandler );
		}

		private void CopyToPyramidHandler( CommandBarButton button, ref bool cancelDefault )
		{
			try
			{
				if ( !outlookAddin.MakeSureIsLoggedIn() )
					return;

				Inspector inspector = outlookAddin.OutlookApplication.ActiveInspector();
				IOleWindow windowInspector = inspector as IOleWindow;

				IntPtr activeWindow = 
					windowInspector != null ? windowInspector.GetWindow() : GetForegroundWindow();

				outlookAddin.CopyItemToPyramid( activeWindow, inspector.CurrentItem );
			}
			catch ( Exception e )
			{
				ExceptionBox.Show( e, outlookAddin.OutlookVersionString );
			}
		}
	}
}
