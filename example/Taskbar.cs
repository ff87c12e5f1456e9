// Does the taskbar's part, which is not here: a window that holds the desk band.
using System;
using System.Windows.Forms;
using DesktopSMSToolbar;

static class Taskbar
{
	[STAThread]
	static void Main()
	{
		Form taskbar = new Form();
		taskbar.Text = "Taskbar";
		DesktopSMSBand band = new DesktopSMSBand();
		taskbar.ClientSize = band.Size;
		taskbar.Controls.Add(band);
		Application.Run(taskbar);
	}
}
