using System.Text;
using System.Windows.Forms;
using Xunit;

// the tests share the registry, the History file and the windows of one display
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConversionTests
{
	[Fact]
	public void ConvertsToGsmAndBack()
	{
		// '¨' has no GSM form; '€' is an escape to the extension table; GSM has '_' at 0x11 and '§' at 0x5F
		string gsm = CharSetConverter.convertToGSM(CharSetConverter.getWinLatinString("a@$£€¨_§"));
		Assert.Equal("a\u0000\u0002\u0001\u001Be \u0011_", gsm);
		Assert.Equal("a@$£\u0080 _§", CharSetConverter.convertToASCII(Encoding.GetEncoding("windows-1252").GetBytes(gsm)));
	}

	[Fact]
	public void TextBoxPastedPastLimitIsCutBackAtCaret()
	{
		TextBox box = new TextBox();
		box.Text = new string('a', 200) + new string('x', 70) + new string('b', 200);
		box.SelectionStart = 270;
		GuiFunctions.FixTooMuchText(box);
		Assert.Equal(new string('a', 200) + new string('x', 59) + new string('b', 200), box.Text);
		Assert.Equal(259, box.SelectionStart);
	}

	[Fact]
	public void ComboBoxExtensionCharactersCountTwo()
	{
		ComboBox box = new ComboBox();
		box.Text = new string('a', 200) + new string('€', 10) + new string('b', 250);
		box.SelectionStart = 210;
		GuiFunctions.FixTooMuchText(box);
		Assert.Equal(new string('a', 199) + new string('b', 250), box.Text);
	}
}
