/*
 * Runs SHDocVw.InstallToolbar.Main from a temporary folder holding copies of the band's DLLs, with
 * the sender window open on its own thread. It checks that the installer registers the band's
 * CLSID, sets ForceClose to "Yes", closes that window, and quits the browser after showing the
 * bar.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class InstallToolbarTests
{
	[Fact]
	public void InstallerRegistersBandAndClosesSenderWindow()
	{
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "Internet Explorer"));
		foreach (string dll in new string[] { "DesktopSMSToolbar.dll", "BandObjectLib.dll" })
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(folder, "Internet Explorer", dll));
		// The key is removed first so the later assert proves this run registered it.
		Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\{e7bf86fc-0edd-40f7-8875-56526303b0e0}", false);
		// ForceClose starts at "No" so the installer's change can be seen.
		Registry.SaveSetting("GalriFen", "DesktopSMS", "ForceClose", "No");
		ManualResetEvent shown = new ManualResetEvent(false);
		// The window gets its own thread and message loop; Shown signals it is ready before the
		// installer runs.
		Thread window = new Thread(delegate()
		{
			DesktopSMS.Main sender = new DesktopSMS.Main();
			sender.Shown += delegate { shown.Set(); };
			Application.Run(sender);
		});
		window.Start();
		Assert.True(shown.WaitOne(10000));

		Environment.SetEnvironmentVariable("SystemRoot", Path.Combine(Gateway.Root, "bin/SystemRoot"));
		string previous = Environment.CurrentDirectory;
		Environment.CurrentDirectory = folder;
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			SHDocVw.InstallToolbar.Main();
		}
		finally
		{
			// The working directory and console are restored even if the installer throws.
			Environment.CurrentDirectory = previous;
			Console.SetOut(console);
		}

		// The thread ends only when its window closes, which means the installer closed it.
		Assert.True(window.Join(10000));
		Assert.Equal("DesktopSMSToolbar.DesktopSMSBand", Registry.GetKeyValue(Microsoft.Win32.Registry.ClassesRoot, @"CLSID\{e7bf86fc-0edd-40f7-8875-56526303b0e0}", ""));
		Assert.Equal("Yes", Registry.GetSetting("GalriFen", "DesktopSMS", "ForceClose", ""));
		// the hidden browser that showed the bar is not left running
		Assert.EndsWith("show=True" + Environment.NewLine + "Quit" + Environment.NewLine, output.ToString());
	}
}
