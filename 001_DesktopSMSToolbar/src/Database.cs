/*
 * Holds the band's settings and session state in static fields and provides the helpers used
 * around a send: normalizing recipients, measuring a message in gateway characters, appending to a
 * local history file and refreshing the credit balance. Registry.LoadSettings fills these fields,
 * Login sets Username and Password, and UpdateBalance reads the credentials to overwrite Balance.
 * UpdateBalance swallows every exception, so a failed refresh leaves the last balance in place.
 */
using System;
using System.IO;
using System.Web;

public static class Database
{
	public static string Username = "";
	public static string Password = "";
	public static string DefaultCountryCode = "";
	public static string OutgoingNumber = "";
	public static string OutgoingNumberHash = "";
	public static string Balance = "";
	public static string Branding_CompanyName = "";
	public static string Branding_URL = "";
	public static string Branding_Email = "";
	public static string Branding_HelpURL = "";
	public static bool RequestDeliveryReceipts;

	//refreshes the balance shown by the band
	public static System.Windows.Forms.Timer BalanceTimer = new System.Windows.Forms.Timer();

	/// <summary>
	/// An empty string returns true, so callers must check the length themselves, as
	/// ConvertRecipientsToDestinationAddresses does; only the ASCII digits 0 to 9 pass.
	/// </summary>
	public static bool AllNumeric(string s)
	{
		foreach (char c in s)
		{
			if (c < '0' || c > '9')
				return false;
		}
		return true;
	}

	//the length the gateway is sent: characters of the GSM extension table count two
	public static int CalculateLengthOfSMS(string text)
	{
		// The text goes to Windows Latin first, then to GSM; "Hello" gives 5 and "€[]{}" gives 10.
		return CharSetConverter.convertToGSM(CharSetConverter.getWinLatinString(text)).Length;
	}

	//returns { names, destinations }, each comma-separated, destinations in international form
	public static string[] ConvertRecipientsToDestinationAddresses(string recipients)
	{
		string names = "";
		string destinations = "";
		foreach (string recipient in recipients.Split(','))
		{
			string name = recipient.Trim();
			if (name.Length == 0)
				continue;
			// Only spaces, hyphens and parentheses are stripped; any other punctuation stays and
			// then fails the numeric check.
			string number = name.Replace(" ", "").Replace("-", "").Replace("(", "").Replace(")", "");
			// With DefaultCountryCode "44": "07700 900123" becomes "447700900123", "+44 (7700)
			// 900-456" becomes "447700900456" and "0033612345678" becomes "33612345678". With an
			// empty code, a leading 0 is kept.
			if (number.StartsWith("+"))
				number = number.Substring(1);
			else if (number.StartsWith("00"))
				number = number.Substring(2);
			else if (number.StartsWith("0") && DefaultCountryCode.Length > 0)
				number = DefaultCountryCode + number.Substring(1);
			// The first bad entry throws and discards everything collected so far; the message
			// quotes the trimmed entry.
			if (number.Length == 0 || !AllNumeric(number))
				throw new Exception("\"" + name + "\" is not a valid mobile number");
			// Blank entries are skipped before this point, so no empty fields appear, and both
			// lists always hold the same number of items in the same order.
			if (names.Length > 0)
			{
				names += ",";
				destinations += ",";
			}
			names += name;
			destinations += number;
		}
		return new string[] { names, destinations };
	}

	public static string GetUniqueUserReference()
	{
		// The "N" format has no hyphens, so this is ten hex characters.
		return Guid.NewGuid().ToString("N").Substring(0, 10);
	}

	public static void AddMessageToHistory(string destination, string name, string source, string userReference, bool deliveryReceipt, string message)
	{
		// Creating the directory on every call costs nothing once it exists.
		string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("GalriFen", "DesktopSMS"));
		Directory.CreateDirectory(folder);
		// Each record is the local time in sortable form, destination, name, source, reference,
		// True or False, then the message. CR, LF and tab become spaces so one record stays on one
		// tab-split line: "two\r\nlines" becomes "two  lines".
		string line = DateTime.Now.ToString("s") + "\t" + destination + "\t" + name + "\t" + source + "\t" + userReference + "\t" + deliveryReceipt + "\t" + message.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
		File.AppendAllText(Path.Combine(folder, "History.txt"), line + Environment.NewLine);
	}

	//runs on the send thread too, so it throws nothing
	public static void UpdateBalance()
	{
		try
		{
			string resp = WebFetch.HttpGet("http://smsauth.example/cgi-bin/desktopsms/balance.cgi?UN=" + HttpUtility.UrlEncode(Username) + "&P=" + HttpUtility.UrlEncode(Password), 1);
			// Any reply without the "OK " prefix leaves Balance unchanged.
			if (resp.StartsWith("OK "))
			{
				Balance = resp.Substring(3).Trim();
				// The balance is saved so LoadSettings can show the last known value at the next
				// start.
				Registry.SaveSetting("GalriFen", "DesktopSMS", "Balance", Balance);
			}
		}
		catch (Exception)
		{
		}
	}

	//the balance was just fetched, so the periodic refresh starts its interval over
	public static void UpdateTimerInterval()
	{
		// Stopping first restarts the count, so the next tick is a full 15 minutes away.
		BalanceTimer.Stop();
		BalanceTimer.Interval = 15 * 60 * 1000;
		BalanceTimer.Start();
	}
}
