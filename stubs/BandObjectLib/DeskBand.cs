// Stand-in for BandObjectLib, the library through which Explorer's taskbar hosts a UserControl
// as a desk band over COM. There is no taskbar or COM here: the band is a plain UserControl.
using System.Windows.Forms;

namespace BandObjectLib
{
	public class DeskBand : UserControl
	{
	}
}
