using System;
using System.Windows.Forms;

namespace PyramidCRMConnect
{
	/// <summary> 
	/// Obs! Detta assembly maste laddas i samma tradapartment som anropet sker ifran!
	/// (fast det uppstar inget felmeddelande om detta ej har skett)
	/// </summary>
	internal class ClipboardHolder
	{
		private String[] formats;
		private Object[] data;

		/// <summary>
		/// Snapshots the data of every format so it can be put back later. An empty clipboard gives
		/// zero formats.
		/// </summary>
		public void SaveClipboard()
		{
			formats = Clipboard.GetDataObject()?.GetFormats(false) ?? new String[0];
			data = new Object[formats.Length];

			for ( int i=0; i<formats.Length; i++ )
				data[i] = Clipboard.GetDataObject().GetData( formats[i] );
		}

		/// <summary>
		/// Requires a prior SaveClipboard call, which is what fills formats and data.
		/// </summary>
		public void RestoreClipboard()
		{
			DataObject d = new DataObject();

			for ( int i=0; i<formats.Length; i++ )
				d.SetData( formats[i], data[i] );

			SetDataObject( d );
		}

		private void SetDataObject( object dataObject )
		{
			try
			{
				// The data stays on the clipboard after exit, with up to 10 attempts 100 ms apart.
				// A final failure is ignored.
				Clipboard.SetDataObject( dataObject, true, 10, 100 );
			}
			catch ( Exception )
			{
			}
		}
	}
}
