/*
 * A desk band that lays out a recipients box, a message box, a flash checkbox, a send button and a
 * balance label in one row. It wires them to `GuiFunctions` for sending and to `Database`'s timer
 * for refreshing the balance. Settings are loaded before any `Database` value is read.
 */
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
		private TextBox recipients = new TextBox();
		private TextBox message = new TextBox();
		private CheckBox flash = new CheckBox();
		private Button send = new Button();
		private Label balance = new Label();

		public DesktopSMSBand()
		{
			Registry.LoadSettings();
			recipients.Width = 140;
			message.Width = 220;
			flash.Text = "Flash";
			flash.Width = 60;
			send.Text = "Send";
			balance.AutoSize = true;
			balance.Text = Database.Balance;
			message.TextChanged += delegate { GuiFunctions.FixTooMuchText(message); };
			send.Click += delegate
			{
				GuiFunctions.GuiSendSMS(recipients.Text, message.Text, flash.Checked, this);
				// Runs after `GuiSendSMS` returns. When a send goes ahead, that happens only once
				// its modal progress dialog has closed.
				balance.Text = Database.Balance;
			};
			Database.BalanceTimer.Tick += delegate
			{
				Database.UpdateBalance();
				balance.Text = Database.Balance;
			};
			Database.UpdateTimerInterval();
			// Controls are placed left to right with a 4-pixel gap; for example, recipients at 0
			// and message at 144.
			int left = 0;
			foreach (Control control in new Control[] { recipients, message, flash, send, balance })
			{
				control.Left = left;
				left += control.Width + 4;
				Controls.Add(control);
			}
			Size = new System.Drawing.Size(left + 60, send.Height);
		}
    
    }
}
