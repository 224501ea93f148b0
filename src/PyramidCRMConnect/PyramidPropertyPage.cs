/*
 * Provides the Pyramid property page that Outlook hosts through COM. The constructor fills the
 * information labels and chooses themed or default background painting, and the Load handler
 * copies stored user settings into the controls. Every control change calls OnStatusChange on the
 * page site so Outlook re-reads Dirty, which compares the controls with a freshly read
 * UserSettings. Apply writes back only differing values and, if the toolbar/menu choice or the
 * language changed, rebuilds the command bar of each open explorer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;

namespace PyramidCRMConnect
{
	/// <summary>
	/// ComVisible with a fixed GUID gives this class a stable COM identity so Outlook can host it
	/// as an Outlook9.PropertyPage.
	/// </summary>
	[ComVisible(true)]
	[Guid( "E70041C2-D573-456C-8EE5-4977736122ED" )]
	public class PyramidPropertyPage : System.Windows.Forms.UserControl, Outlook9.PropertyPage
	{
		private OutlookAddin outlookAddin;

		private bool useVisualStyle = false;
		private System.Windows.Forms.VisualStyles.VisualStyleRenderer tabBodyRenderer;
		private System.Windows.Forms.ToolTip labelToolTip;
		private System.Windows.Forms.Label productNameLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label companyNameLabel;
		private System.Windows.Forms.CheckBox autoLoginCheckBox;
		private System.Windows.Forms.CheckBox rememberPasswordCheckBox;
		private System.Windows.Forms.CheckBox hideLoginCheckBox;
		private System.Windows.Forms.Label pyramidFolderLabel;
		private System.Windows.Forms.Label loginLabel;
		private System.Windows.Forms.Label guiLabel;
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.RadioButton barButton;
		private System.Windows.Forms.RadioButton menuButton;
		private System.Windows.Forms.Label trustedLabel;
		private System.Windows.Forms.Label assemblyLocationLabel;
		private System.Windows.Forms.Label showTextLabel;
		private System.Windows.Forms.ComboBox languageComboBox;
		private System.ComponentModel.IContainer components = null;

		internal PyramidPropertyPage(OutlookAddin outlookAddin)
		{
			InitializeComponent();

			this.outlookAddin = outlookAddin;

			// Themed painting needs Outlook major version 11 or later plus visual-style support,
			// so version 10, for example, keeps the default background.
			int major = outlookAddin.OutlookVersion;
			if (major >= 11 && VisualStyleRenderer.IsSupported)
			{
				useVisualStyle = true;

				tabBodyRenderer = new VisualStyleRenderer(VisualStyleElement.Tab.Body.Normal); 
			}


			if ( useVisualStyle )
			{
				// Transparent controls let the tab body drawn in OnPaintBackground show behind
				// them; combo boxes keep their own background.
				foreach ( System.Windows.Forms.Control c in this.Controls )
				{
					if ( !( c is ComboBox ) )
						c.BackColor = Color.Transparent;
				}
			}


			productNameLabel.Text = AssemblyInformation.AssemblyProduct;
			versionLabel.Text = string.Format( "Version {0}", AssemblyInformation.AssemblyVersion );
			companyNameLabel.Text = AssemblyInformation.AssemblyCompany;

			assemblyLocationLabel.Text = outlookAddin.GetType().Assembly.Location;

			// This Swedish text is only the initial value; Load later calls ApplyLanguage, which
			// rewrites it in the stored language.
			trustedLabel.Text = "Betrott: " + (outlookAddin.IsTrusted ? "Ja " : "Nej ");
			
			if (outlookAddin.Krut != null)
			{
				pyramidFolderLabel.Text = outlookAddin.Krut.PyramidFolder + " ";
			}
			else
			{
				pyramidFolderLabel.Text = "Ingen Pyramid runtime tillgänglig. ";
			}

			// Both labels use AutoEllipsis, so these tooltips, set after the labels get their
			// final text, are where a long folder or assembly path can be read in full.
			this.components = new System.ComponentModel.Container();
			this.labelToolTip = new ToolTip( this.components );
			this.labelToolTip.SetToolTip( this.pyramidFolderLabel, this.pyramidFolderLabel.Text );
			this.labelToolTip.SetToolTip( this.assemblyLocationLabel, this.assemblyLocationLabel.Text );
		}

		private void PyramidPropertyPage_Load(object sender, System.EventArgs e)
		{
			// Settings come from a new UserSettings instance, as in Apply and Dirty. Setting
			// Checked or SelectedIndex below raises the change handlers, which call
			// PageSite.OnStatusChange.
			UserSettings userSettings = new UserSettings();

            autoLoginCheckBox.Checked = userSettings.AutoLogin;
            hideLoginCheckBox.Checked = userSettings.HideLogin;
            rememberPasswordCheckBox.Checked = userSettings.RememberPassword;

			if (userSettings.ShowMenuInstead)
				menuButton.Checked = true;
			else
				barButton.Checked = true;

			string lang = userSettings.Language;

			// Only "sv" and "en" are known, mapping to combo items 0 and 1 in designer order; any
			// other stored code throws out of Load.
			switch ( lang )
			{
				case "sv" :
					languageComboBox.SelectedIndex = 0;
					break;
				case "en" :
					languageComboBox.SelectedIndex = 1;
					break;
				default :
					throw new Exception( "Okänd språkkod: " + userSettings.Language );
			}

			ApplyLanguage( userSettings.Language );
		}

		/// <summary>
		/// Index -1, meaning nothing is selected, counts as Swedish, so Dirty and Apply always get
		/// a code; indexes above 1 throw, matching the two combo items.
		/// </summary>
		private string SelectedIndexToLanguage( int index )
		{
			switch( index )
			{
				case -1 :
				case  0 :
					return "sv";
				case  1 :
					return "en";
				default :
					throw new Exception( "Felaktigt komboboxindex: " + index );
			}
		}

		private void ApplyLanguage( string language )
		{
			// Both branches relabel the same controls and rename combo items 0 and 1 in place, so
			// each index keeps its meaning; a new language needs a case here, in Load and in
			// SelectedIndexToLanguage.
			switch( language )
			{
				case "sv" :
					loginLabel.Text = "Inloggning ";
					autoLoginCheckBox.Text = "Logga in i Pyramid vid start av Outlook ";
					rememberPasswordCheckBox.Text = "Kom ihåg lösenord ";
					hideLoginCheckBox.Text = "Visa inte inloggningsdialog ";
					guiLabel.Text = "Utseende ";
					barButton.Text = "Vertygsrad ";
					menuButton.Text = "Meny ";
					showTextLabel.Text = "Visa texter på ";
					this.languageComboBox.Items[0] = "svenska";
					this.languageComboBox.Items[1] = "engelska";
					trustedLabel.Text = "Betrott: " + (outlookAddin.IsTrusted ? "Ja " : "Nej ") ;
					break;
				case "en" :
					loginLabel.Text = "Login ";
					autoLoginCheckBox.Text = "Log in to Pyramid on Outlook startup ";
					rememberPasswordCheckBox.Text = "Remember password ";
					hideLoginCheckBox.Text = "Do not show login dialog ";
					guiLabel.Text = "Appearance ";
					barButton.Text = "Toolbar ";
					menuButton.Text = "Menu ";
					showTextLabel.Text = "Show texts in ";
					this.languageComboBox.Items[0] = "Swedish";
					this.languageComboBox.Items[1] = "English";
					trustedLabel.Text = "Trusted: " + (outlookAddin.IsTrusted ? "Yes " : "No ") ;
					break;
				default :
					throw new Exception( "Okänd språkkod: " + language );
			}
		}


		/// <summary>
		/// -518 is the standard OLE caption dispatch id, through which the host reads the tab
		/// title.
		/// </summary>
		[DispId(-518)]
		public string Caption
		{
			get
			{
				return "Pyramid";
			}
		}

		// This convenience property fetches the PropertyPageSite interface.
		private Outlook9.PropertyPageSite PageSite
		{
			// Always call this from the Get accessor of a method to ensure
			// the Outlook object is up to date.
			get
			{
				// This object implements the IOleObject interface.
				Type OleType = this.GetType().GetInterface("IOleObject");
				// Invoke the GetClientSite method of that type.
				return (Outlook9.PropertyPageSite) OleType.InvokeMember("GetClientSite",System.Reflection.BindingFlags.InvokeMethod, null, this, null);
			}
		}

		/// <summary>
		/// Each setting is compared with the stored value and written only when it differs.
		/// </summary>
		public void Apply()
		{
			try
			{
				bool changed = false;
				UserSettings userSettings = new UserSettings();

				// Login check box changes are stored but leave changed false, so they never
				// trigger a command bar rebuild.
				if ( userSettings.AutoLogin != autoLoginCheckBox.Checked )
					userSettings.AutoLogin = autoLoginCheckBox.Checked;
				if ( userSettings.HideLogin != hideLoginCheckBox.Checked )
					userSettings.HideLogin = hideLoginCheckBox.Checked;
				if ( userSettings.RememberPassword != rememberPasswordCheckBox.Checked )
					userSettings.RememberPassword = rememberPasswordCheckBox.Checked;

				if ( barButton.Checked && userSettings.ShowMenuInstead )
				{
					userSettings.ShowMenuInstead = false;
					changed = true;
				}
				if ( menuButton.Checked && !userSettings.ShowMenuInstead )
				{
					userSettings.ShowMenuInstead = true;
					changed = true;
				}

				// With combo index 1 and stored "sv", the stored code becomes "en" and the page is
				// relabelled in English at once.
				if ( userSettings.Language != SelectedIndexToLanguage( this.languageComboBox.SelectedIndex ) )
				{
					userSettings.Language = SelectedIndexToLanguage( this.languageComboBox.SelectedIndex );
					ApplyLanguage( SelectedIndexToLanguage( this.languageComboBox.SelectedIndex ) );
					changed = true;
				}

				// Outlook collections are 1-based, hence the loop from 1 to Count; each open
				// explorer gets a new ExplorerCommandBar built immediately.
				if ( changed )
				{
					Outlook9.Explorers explorers = outlookAddin.OutlookApplication.Explorers;
					for (int i = 1; i <= explorers.Count; i++)
					{
						new ExplorerCommandBar( explorers.Item(i), outlookAddin ).BuildNow();
					}
				}
			}
			catch ( Exception e )
			{
				ExceptionBox.Show( e );
			}
		}

		/// <summary>
		/// Repeats Apply's comparisons and must stay in step with them, or the Apply button's state
		/// would not match what Apply changes.
		/// </summary>
		public bool Dirty
		{
			// Called by Outlook to see if the Apply button should be enabled.
			get 
			{
				UserSettings userSettings = new UserSettings();

				if ( autoLoginCheckBox.Checked != userSettings.AutoLogin ) return true;
				if ( rememberPasswordCheckBox.Checked != userSettings.RememberPassword ) return true;
                if ( hideLoginCheckBox.Checked != userSettings.HideLogin ) return true;

				if ( barButton.Checked && userSettings.ShowMenuInstead ) return true;
				if ( menuButton.Checked && !userSettings.ShowMenuInstead ) return true;

				if ( this.SelectedIndexToLanguage( this.languageComboBox.SelectedIndex ) != userSettings.Language ) return true;

				return false;
			}
		}

		public void GetPageInfo(ref string HelpFile, ref int HelpContext)
		{
			// No help for this property page.
		}

		/// <summary>
		/// Each change handler only tells the page site that state changed, so the host asks Dirty
		/// again; PageSite fetches the site anew through IOleObject on every call.
		/// </summary>
		private void autoLoginCheckBox_CheckedChanged( object sender, EventArgs e )
		{
			this.PageSite.OnStatusChange();
		}

		private void rememberPasswordCheckBox_CheckedChanged( object sender, EventArgs e )
		{
			this.PageSite.OnStatusChange();
		}

		private void hideLoginCheckBox_CheckedChanged( object sender, System.EventArgs e )
		{
			this.PageSite.OnStatusChange();
		}

		private void barButton_CheckedChanged( object sender, EventArgs e )
		{
			this.PageSite.OnStatusChange();
		}

		private void menuButton_CheckedChanged( object sender, EventArgs e )
		{
			this.PageSite.OnStatusChange();
		}

		private void languageComboBox_SelectedIndexChanged( object sender, EventArgs e )
		{
			this.PageSite.OnStatusChange();
		}

		/// <summary>
		/// Draws a gray rule from 5 pixels right of the label to 10 pixels short of the page's
		/// right edge, 2 pixels above the label's middle; with loginLabel's designer bounds (3,13,
		/// 59x13) and width 366, it runs from x=67 to 356 at y=13+6-2=17.
		/// </summary>
		private void FillLine( Graphics graphics, Label label )
		{
			int x = label.Location.X + label.Width + 5;
			int y = label.Location.Y + label.Height / 2 - 2;

			graphics.DrawLine(System.Drawing.Pens.Gray, x, y, this.Width - 10, y );
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint(e);

			this.FillLine( e.Graphics, loginLabel );
			this.FillLine( e.Graphics, guiLabel );
			this.FillLine( e.Graphics, infoLabel );
		}

		/// <summary>
		/// When themed, the tab body fills the whole client area instead of the default background,
		/// which the transparent controls rely on.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
			if ( useVisualStyle )
				tabBodyRenderer.DrawBackground(e.Graphics, this.ClientRectangle); 
			else
				base.OnPaintBackground(e);
		}


		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.productNameLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.companyNameLabel = new System.Windows.Forms.Label();
			this.autoLoginCheckBox = new System.Windows.Forms.CheckBox();
			this.rememberPasswordCheckBox = new System.Windows.Forms.CheckBox();
			this.hideLoginCheckBox = new System.Windows.Forms.CheckBox();
			this.pyramidFolderLabel = new System.Windows.Forms.Label();
			this.loginLabel = new System.Windows.Forms.Label();
			this.guiLabel = new System.Windows.Forms.Label();
			this.infoLabel = new System.Windows.Forms.Label();
			this.barButton = new System.Windows.Forms.RadioButton();
			this.menuButton = new System.Windows.Forms.RadioButton();
			this.trustedLabel = new System.Windows.Forms.Label();
			this.assemblyLocationLabel = new System.Windows.Forms.Label();
			this.showTextLabel = new System.Windows.Forms.Label();
			this.languageComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// productNameLabel
			// 
			this.productNameLabel.AutoSize = true;
			this.productNameLabel.Location = new System.Drawing.Point(28, 245);
			this.productNameLabel.Name = "productNameLabel";
			this.productNameLabel.Size = new System.Drawing.Size(75, 13);
			this.productNameLabel.TabIndex = 0;
			this.productNameLabel.Text = "Product Name";
			// 
			// versionLabel
			// 
			this.versionLabel.AutoSize = true;
			this.versionLabel.Location = new System.Drawing.Point(28, 263);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(42, 13);
			this.versionLabel.TabIndex = 1;
			this.versionLabel.Text = "Version";
			// 
			// companyNameLabel
			// 
			this.companyNameLabel.AutoSize = true;
			this.companyNameLabel.Location = new System.Drawing.Point(28, 281);
			this.companyNameLabel.Name = "companyNameLabel";
			this.companyNameLabel.Size = new System.Drawing.Size(82, 13);
			this.companyNameLabel.TabIndex = 2;
			this.companyNameLabel.Text = "Company Name";
			// 
			// autoLoginCheckBox
			// 
			this.autoLoginCheckBox.AutoSize = true;
			this.autoLoginCheckBox.Location = new System.Drawing.Point(33, 41);
			this.autoLoginCheckBox.Name = "autoLoginCheckBox";
			this.autoLoginCheckBox.Size = new System.Drawing.Size(213, 17);
			this.autoLoginCheckBox.TabIndex = 7;
			this.autoLoginCheckBox.Text = "Logga in i Pyramid vid start av Outlook  ";
			this.autoLoginCheckBox.CheckedChanged += new System.EventHandler( this.autoLoginCheckBox_CheckedChanged );
			// 
			// rememberPasswordCheckBox
			// 
			this.rememberPasswordCheckBox.AutoSize = true;
			this.rememberPasswordCheckBox.Location = new System.Drawing.Point(33, 64);
			this.rememberPasswordCheckBox.Name = "rememberPasswordCheckBox";
			this.rememberPasswordCheckBox.Size = new System.Drawing.Size(113, 17);
			this.rememberPasswordCheckBox.TabIndex = 8;
			this.rememberPasswordCheckBox.Text = "Kom ihåg lösenord";
			this.rememberPasswordCheckBox.CheckedChanged += new System.EventHandler( this.rememberPasswordCheckBox_CheckedChanged );
			// 
			// hideLoginCheckBox
			// 
			this.hideLoginCheckBox.AutoSize = true;
			this.hideLoginCheckBox.Location = new System.Drawing.Point(33, 87);
			this.hideLoginCheckBox.Name = "hideLoginCheckBox";
			this.hideLoginCheckBox.Size = new System.Drawing.Size(150, 17);
			this.hideLoginCheckBox.TabIndex = 9;
			this.hideLoginCheckBox.Text = "Visa inte inloggningsdialog";
			this.hideLoginCheckBox.CheckedChanged += new System.EventHandler(this.hideLoginCheckBox_CheckedChanged);
			// 
			// pyramidFolderLabel
			// 
			this.pyramidFolderLabel.AutoEllipsis = true;
			this.pyramidFolderLabel.Location = new System.Drawing.Point(28, 299);
			this.pyramidFolderLabel.Name = "pyramidFolderLabel";
			this.pyramidFolderLabel.Size = new System.Drawing.Size(291, 13);
			this.pyramidFolderLabel.TabIndex = 10;
			this.pyramidFolderLabel.Text = "Pyramid Folder";
			// 
			// loginLabel
			// 
			this.loginLabel.AutoSize = true;
			this.loginLabel.Location = new System.Drawing.Point(3, 13);
			this.loginLabel.Name = "loginLabel";
			this.loginLabel.Size = new System.Drawing.Size(59, 13);
			this.loginLabel.TabIndex = 14;
			this.loginLabel.Text = "Inloggning ";
			// 
			// guiLabel
			// 
			this.guiLabel.AutoSize = true;
			this.guiLabel.Location = new System.Drawing.Point(3, 120);
			this.guiLabel.Name = "guiLabel";
			this.guiLabel.Size = new System.Drawing.Size(56, 13);
			this.guiLabel.TabIndex = 15;
			this.guiLabel.Text = "Utseende ";
			// 
			// infoLabel
			// 
			this.infoLabel.AutoSize = true;
			this.infoLabel.Location = new System.Drawing.Point(3, 218);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(65, 13);
			this.infoLabel.TabIndex = 16;
			this.infoLabel.Text = "Information  ";
			// 
			// barButton
			// 
			this.barButton.AutoSize = true;
			this.barButton.Location = new System.Drawing.Point(33, 145);
			this.barButton.Name = "barButton";
			this.barButton.Size = new System.Drawing.Size(84, 17);
			this.barButton.TabIndex = 17;
			this.barButton.TabStop = true;
			this.barButton.Text = "Verktygsrad ";
			this.barButton.CheckedChanged += new System.EventHandler( this.barButton_CheckedChanged );
			// 
			// menuButton
			// 
			this.menuButton.AutoSize = true;
			this.menuButton.Location = new System.Drawing.Point(33, 168);
			this.menuButton.Name = "menuButton";
			this.menuButton.Size = new System.Drawing.Size(54, 17);
			this.menuButton.TabIndex = 18;
			this.menuButton.TabStop = true;
			this.menuButton.Text = "Meny ";
			this.menuButton.CheckedChanged += new System.EventHandler( this.menuButton_CheckedChanged );
			// 
			// trustedLabel
			// 
			this.trustedLabel.AutoSize = true;
			this.trustedLabel.Location = new System.Drawing.Point(28, 335);
			this.trustedLabel.Name = "trustedLabel";
			this.trustedLabel.Size = new System.Drawing.Size(43, 13);
			this.trustedLabel.TabIndex = 19;
			this.trustedLabel.Text = "Trusted";
			// 
			// assemblyLocationLabel
			// 
			this.assemblyLocationLabel.AutoEllipsis = true;
			this.assemblyLocationLabel.Location = new System.Drawing.Point(28, 317);
			this.assemblyLocationLabel.Name = "assemblyLocationLabel";
			this.assemblyLocationLabel.Size = new System.Drawing.Size(302, 15);
			this.assemblyLocationLabel.TabIndex = 20;
			this.assemblyLocationLabel.Text = "Assembly Location";
			// 
			// showTextLabel
			// 
			this.showTextLabel.AutoSize = true;
			this.showTextLabel.Location = new System.Drawing.Point(33, 192);
			this.showTextLabel.Name = "showTextLabel";
			this.showTextLabel.Size = new System.Drawing.Size(74, 13);
			this.showTextLabel.TabIndex = 21;
			this.showTextLabel.Text = "Visa texter på ";
			// 
			// languageComboBox
			// 
			this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languageComboBox.FormattingEnabled = true;
			this.languageComboBox.Items.AddRange(new object[] {
			"svenska",
			"engelska"});
			this.languageComboBox.Location = new System.Drawing.Point(113, 189);
			this.languageComboBox.Name = "languageComboBox";
			this.languageComboBox.Size = new System.Drawing.Size(98, 21);
			this.languageComboBox.TabIndex = 22;
			this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.languageComboBox_SelectedIndexChanged);
			// 
			// this.Controls
			// 
			this.Controls.Add( this.languageComboBox );
			this.Controls.Add( this.showTextLabel );
			this.Controls.Add( this.assemblyLocationLabel );
			this.Controls.Add( this.trustedLabel );
			this.Controls.Add( this.menuButton );
			this.Controls.Add( this.barButton );
			this.Controls.Add( this.infoLabel );
			this.Controls.Add( this.guiLabel );
			this.Controls.Add( this.loginLabel );
			this.Controls.Add( this.pyramidFolderLabel );
			this.Controls.Add( this.hideLoginCheckBox );
			this.Controls.Add( this.rememberPasswordCheckBox );
			this.Controls.Add( this.autoLoginCheckBox );
			this.Controls.Add( this.companyNameLabel );
			this.Controls.Add( this.versionLabel );
			this.Controls.Add( this.productNameLabel );
			this.Name = "PyramidPropertyPage";
			this.Size = new System.Drawing.Size(366, 396);
			this.Load += new System.EventHandler(this.PyramidPropertyPage_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
