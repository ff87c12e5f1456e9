/*
 * Registers a toolbar assembly from the Internet Explorer folder under Program Files using the
 * .NET 2.0 regasm tool, and waits for it to finish. It then drives Internet Explorer through COM
 * to hide and re-show the browser bar with a fixed GUID, and quits it. If a window titled "Desktop
 * SMS Sender" is open, it stores a ForceClose setting and asks that window to close.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using SHDocVw;
namespace SHDocVw
{
    public class InstallToolbar
    {
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;
        public static void Main()
        {
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), @"Internet Explorer\DesktopSMSToolbar.dll");
            var regasm = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), @"Microsoft.NET\Framework\v2.0.50727\regasm.exe");
            Process proc = new Process();
            // The DLL path is wrapped in quotes because the Program Files folder name contains a
            // space.
            proc.StartInfo = new ProcessStartInfo(regasm, "\"" + path + "\"");
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Start();
            // Polls every 500 ms until regasm exits; its exit code is never checked, so a failed
            // registration goes unnoticed.
            while (!proc.HasExited)
                Thread.Sleep(500);
            Thread.Sleep(500);
            InternetExplorer ie = new InternetExplorerClass();
            // ShowBrowserBar takes the bar's class ID as a braced string, which the "B" format
            // gives.
            object guid = new Guid("F08228BD-EE04-41c1-A87C-38918F2FDFD3").ToString("B");
            object show = true;
            object missing = null;
            object hide = false;
            //not sure why, but need to do this otherwise it will not update the UI properly.
            //has something to do with the window caching a dual interface.
            ie.ShowBrowserBar(ref guid, ref hide, ref missing);
            ie.ShowBrowserBar(ref guid, ref show, ref missing);
            ie.Quit();
            Thread.Sleep(500);
            var hWnd = FindWindow(null, "Desktop SMS Sender");
            if (hWnd != 0)
            {
                // The ForceClose value is written before the close message is sent, so it is
                // already stored when the window receives SC_CLOSE.
                global::Registry.SaveSetting("GalriFen", "DesktopSMS", "ForceClose", "Yes");
                SendMessage(hWnd, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
        }
    }
}
