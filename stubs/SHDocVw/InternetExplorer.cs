// Stand-in for Interop.SHDocVw, the COM interop of Internet Explorer, which is not on this machine:
// asking it to show or hide a browser bar prints the bar's id and the show flag, and quitting the
// browser prints Quit.
using System;

namespace SHDocVw
{
    public interface InternetExplorer
    {
        void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize);
        void Quit();
    }

    public class InternetExplorerClass : InternetExplorer
    {
        public void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize)
        {
            Console.WriteLine("ShowBrowserBar " + pvaClsid + " show=" + pvarShow);
        }

        public void Quit()
        {
            Console.WriteLine("Quit");
        }
    }
}
