/*
 * End-to-end tests against a Python gateway script used as an HTTP proxy. The Gateway fixture
 * starts the script on a free port, waits until it accepts connections, then routes every default
 * web request through it. Dispose kills the script. The tests drive the band, WebFetch and
 * Database.UpdateBalance through that proxy and check both the script's printed log and the app's
 * state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using DesktopSMSToolbar;
using Xunit;

// starts stubs/smsgateway.py for user alice, password s3cret, and makes it the proxy of every request
public class Gateway : IDisposable
{
	/// <summary>
	/// The repository root is taken as four levels above the test output directory; the script and
	/// bin folders are found from there.
	/// </summary>
	public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
	public StringBuilder Output = new StringBuilder();
	private Process process;

	public Gateway(int credit)
	{
		// Port 0 lets the OS pick a free port, which is released again so the script can bind it.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		// -u makes the script's prints arrive line by line as they happen. The arguments are the
		// port, user, password and starting credit.
		ProcessStartInfo info = new ProcessStartInfo("python3", "-u \"" + Path.Combine(Root, "stubs/smsgateway.py") + "\" " + port + " alice s3cret " + credit);
		info.UseShellExecute = false;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		process = Process.Start(info);
		// Output events arrive on another thread, hence the lock.
		process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e) { lock (Output) Output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		// Standard error is read so its pipe never fills and blocks the script.
		process.BeginErrorReadLine();
		// Up to 101 connection attempts, 50 ms apart. After that the last SocketException is
		// rethrown.
		for (int tries = 0; ; tries++)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Close();
				break;
			}
			catch (SocketException)
			{
				if (tries == 100)
					throw;
				System.Threading.Thread.Sleep(50);
			}
		}
		// The proxy stays set after Dispose, so later requests fail to connect;
		// SendSMSSimpleMapsRefusalAndSilence depends on that.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	public void Dispose()
	{
		process.Kill();
		// Waiting for exit frees the port before the next test starts another gateway.
		process.WaitForExit();
	}
}

public class GatewayTests
{
	[Fact]
	public void BandLogsOnSendsEachRecipientAndShowsResultsAndBalance()
	{
		// Only the user name is saved, so clicking Send must open Login first.
		DatabaseTests.ClearSettings();
		// no password saved: Send logs on first
		Registry.SaveSetting("GalriFen", "DesktopSMS", "Username", "alice");
		int history = DatabaseTests.History().Length;
		Gateway gateway = new Gateway(5);
		SendProgress progress = null;
		using (gateway)
		{
			DesktopSMSBand band = new DesktopSMSBand();
			// Indexes as used here: 0 holds recipients, 1 the message, 3 is Send and 4 shows the
			// balance.
			band.Controls[0].Text = "07700 900123, 12345";
			band.Controls[1].Text = "Price: 5 €";
			// no one clicks: the dialogs are answered here
			Timer user = new Timer();
			user.Interval = 100;
			user.Tick += delegate
			{
				// The forms are copied into a list because closing one changes
				// Application.OpenForms.
				foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
				{
					if (form is SendProgress)
						progress = (SendProgress)form;
					else if (form.Text == "Desktop SMS Sender")
						form.Close();
					else if (form is Login)
					{
						form.Controls[1].Text = "alice";
						form.Controls[3].Text = "s3cret";
						((Button)form.Controls[4]).PerformClick();
					}
				}
			};
			user.Start();
			((Button)band.Controls[3]).PerformClick();
			user.Stop();
			// Starting credit 5, with one message delivered and the invalid "12345" refused,
			// leaves 4.
			Assert.Equal("4", band.Controls[4].Text);
		}
		// The gateway log shows the number in international form and the source "Name". The €
		// arrives as an escape byte followed by "e".
		Assert.Contains("DA=447700900123 SA=Name DC=6 DR=None", gateway.Output.ToString());
		Assert.Contains("M='Price: 5 \\x1be'", gateway.Output.ToString());
		Assert.Contains("Message successfully sent to 07700 900123", progress.Controls[0].Text);
		Assert.Contains("Unable to send message to 12345 - Invalid Destination or Destination not covered", progress.Controls[0].Text);
		// Only the delivered message adds a history line.
		Assert.Equal(history + 1, DatabaseTests.History().Length);
		Assert.Equal("s3cret", Registry.GetSetting("GalriFen", "DesktopSMS", "Password", ""));
		Assert.Equal("4", Database.Balance);
	}

	[Fact]
	public void SendSMSSimpleMapsRefusalAndSilence()
	{
		using (new Gateway(5))
			Assert.Equal("ERR -10", WebFetch.SendSMSSimple("D", "alice", "wrong", "447700900123", "Name", "", 5, false, false, "ur", "hi"));
		// the proxy is now gone
		Assert.Equal("", WebFetch.SendSMSSimple("D", "alice", "s3cret", "447700900123", "Name", "", 5, false, false, "ur", "hi"));
	}

	[Fact]
	public void AuthenticateSavesBrandingOrGivesErrorCode()
	{
		DatabaseTests.ClearSettings();
		int errorCode;
		using (new Gateway(5))
		{
			Assert.True(WebFetch.Authenticate("alice", "s3cret", out errorCode));
			Assert.False(WebFetch.Authenticate("alice", "wrong", out errorCode));
		}
		// errorCode holds the result of the second, failed call. The branding values come from the
		// first, successful one.
		Assert.Equal(-10, errorCode);
		Assert.Equal("http://www.smsprovider.example", Registry.GetSetting("GalriFen", "DesktopSMS", "URL", ""));
		Assert.Equal("support@smsprovider.example", Registry.GetSetting("GalriFen", "DesktopSMS", "Email", ""));
		Assert.Equal("http://help.smsprovider.example", Registry.GetSetting("GalriFen", "DesktopSMS", "HelpURL", ""));
	}

	[Fact]
	public void UpdateBalanceKeepsBalanceOnRefusalAndGivesConnectionsBack()
	{
		using (new Gateway(5))
		{
			Database.Username = "alice";
			Database.Password = "wrong";
			Database.Balance = "17";
			// A refusal must leave the earlier balance untouched.
			Database.UpdateBalance();
			Assert.Equal("17", Database.Balance);
			// a third request to the same server does not wait for a connection that was never given back
			Database.Password = "s3cret";
			System.Threading.Thread refresh = new System.Threading.Thread(delegate() { Database.UpdateBalance(); Database.UpdateBalance(); });
			refresh.Start();
			// The timeout turns a hang into a failure instead of a stuck run.
			Assert.True(refresh.Join(20000));
			Assert.Equal("5", Database.Balance);
		}
	}
}
