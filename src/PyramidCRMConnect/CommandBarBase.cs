using System.Collections.Generic;
using System.Reflection;
using Office9;

namespace PyramidCRMConnect
{
	/// <summary>
	/// Det som tilläggets verktygsrader och menyer i Outlook delar.
	/// </summary>
	abstract class CommandBarBase
	{
		const string BarName = "Pyramid";

		protected OutlookAddin outlookAddin;

		// Knapparna hålls kvar så att deras Click-händelser lever lika länge som raden.
		List<CommandBarButton> buttons = new List<CommandBarButton>();

		protected CommandBarBase(OutlookAddin outlookAddin)
		{
			this.outlookAddin = outlookAddin;
		}

		/// <summary>
		/// Text på det språk som användaren valt.
		/// </summary>
		protected static string Text(string sv, string en)
		{
			return (new UserSettings().Language == "sv") ? sv : en;
		}

		/// <summary>
		/// Ersätter tilläggets egen verktygsrad eller meny med en ny, tom, och ger dess kontroller.
		/// </summary>
		protected static CommandBarControls CreateOwnBar(CommandBars commandBars, bool asMenu)
		{
			for (int i = commandBars.Count; i >= 1; i--)
				if (commandBars[i].Name == BarName) commandBars[i].Delete();

			CommandBarControls menuBar = commandBars.ActiveMenuBar.Controls;
			for (int i = menuBar.Count; i >= 1; i--)
				if (menuBar[i].Caption == BarName) menuBar[i].Delete(true);

			if (asMenu)
			{
				CommandBarPopup popup = (CommandBarPopup)menuBar.Add(MsoControlType.msoControlPopup, Missing.Value, Missing.Value, Missing.Value, true);
				popup.Caption = BarName;
				return popup.Controls;
			}

			CommandBar bar = commandBars.Add(BarName, MsoBarPosition.msoBarTop, false, true);
			bar.Visible = true;
			return bar.Controls;
		}

		protected void AddButton(CommandBarControls controls, string caption, _CommandBarButtonEvents_ClickEventHandler handler)
		{
			CommandBarButton button = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, Missing.Value, Missing.Value, Missing.Value, true);
			button.Caption = caption;
			button.Style = MsoButtonStyle.msoButtonCaption;
			button.Click += handler;
			buttons.Add(button);
		}
	}
}
