/*
 * Log-on dialog that checks the typed name and password with WebFetch.Authenticate. On success it
 * stores both in the registry and in Database, then closes. On failure it shows the error code and
 * stays open for another try. Enter triggers Log on, and Escape or Cancel closes without changing
 * anything.
 */
using System;
using System.Windows.Forms;

namespace DesktopSMSToolbar
{
	public class Login : Form
	{
		/// <summary>
		/// The AddRange order puts the name box at Controls[1], the password box at Controls[3] and
		/// the Log on button at Controls[4]. Tests rely on those indexes.
		/// </summary>
		private TextBox username = new TextBox();
		private TextBox password = new TextBox();

		public Login()
		{
			Text = "Log on";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ClientSize = new System.Drawing.Size(280, 110);
			Label usernameLabel = new Label();
			usernameLabel.Text = "User name";
			usernameLabel.SetBounds(10, 13, 80, 20);
			username.SetBounds(100, 10, 170, 20);
			Label passwordLabel = new Label();
			passwordLabel.Text = "Password";
			passwordLabel.SetBounds(10, 43, 80, 20);
			password.SetBounds(100, 40, 170, 20);
			password.PasswordChar = '*';
			Button logOn = new Button();
			logOn.Text = "Log on";
			logOn.SetBounds(110, 75, 75, 25);
			logOn.Click += delegate
			{
				int errorCode;
				if (WebFetch.Authenticate(username.Text, password.Text, out errorCode))
				{
					// The credentials are saved only after the gateway accepts them, so a failed
					// attempt never overwrites stored ones.
					Registry.SaveSetting("GalriFen", "DesktopSMS", "Username", username.Text);
					Registry.SaveSetting("GalriFen", "DesktopSMS", "Password", password.Text);
					Database.Username = username.Text;
					Database.Password = password.Text;
					Close();
				}
				else
					MessageBox.Show("Log on failed (error " + errorCode + ")", "Desktop SMS Sender", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			};
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.SetBounds(195, 75, 75, 25);
			cancel.Click += delegate { Close(); };
			AcceptButton = logOn;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { usernameLabel, username, passwordLabel, password, logOn, cancel });
		}
	}
}
