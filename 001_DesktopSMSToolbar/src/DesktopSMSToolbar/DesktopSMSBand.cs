using System;
using System.Windows.Forms;
using System.Web;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using BandObjectLib;

namespace DesktopSMSToolbar
{
	[Guid("e7bf86fc-0edd-40f7-8875-56526303b0e0"), ComVisible(true)]
	public class DesktopSMSBand : DeskBand
	{
		public DesktopSMSBand()
		{
		}
    
    }
}
