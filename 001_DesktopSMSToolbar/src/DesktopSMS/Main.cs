/*
 * A bare window titled "Desktop SMS Sender", with no controls.
 */
using System.Windows.Forms;

namespace DesktopSMS
{
	public class Main : Form
	{
		public Main()
		{
			Text = "Desktop SMS Sender";
		}
	}
}
