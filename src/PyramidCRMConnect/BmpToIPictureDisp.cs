/*
 * Turns a System.Drawing image into an OLE picture object by reaching AxHost's protected static
 * conversion through a subclass.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace PyramidCRMConnect
{
	[DesignerCategory( "" )]
	internal class BmpToIPictureDisp : AxHost
	{
		// This should never be called
		private BmpToIPictureDisp()
			: base( "" )
		{
		}

		public static object Convert( System.Drawing.Image image )
		{
			return GetIPictureDispFromPicture( image );
		}
	}
}
