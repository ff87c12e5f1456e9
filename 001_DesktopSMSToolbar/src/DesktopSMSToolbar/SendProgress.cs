using System;
using System.Windows.Forms;

namespace DesktopSMSToolbar
{
	//called from the send thread, so each call is carried over to the window's own thread
	public class SendProgress : Form
	{
		private TextBox lines = new TextBox();

		public SendProgress()
		{
			Text = "Sending";
			ClientSize = new System.Drawing.Size(400, 150);
			lines.Multiline = true;
			lines.ReadOnly = true;
			lines.ScrollBars = ScrollBars.Vertical;
			lines.Dock = DockStyle.Fill;
			Controls.Add(lines);
			//the handle lets the calls be carried over before the window is shown
			CreateHandle();
		}

		public void SetText(string text)
		{
			BeginInvoke((MethodInvoker)delegate
			{
				lines.AppendText(text + Environment.NewLine);
			});
		}

		public void SendDone(string text)
		{
			BeginInvoke((MethodInvoker)delegate
			{
				MessageBox.Show(this, text, "Desktop SMS Sender");
				Close();
			});
		}
	}
}
