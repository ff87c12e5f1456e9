/*
 * Tests the Database helpers and Registry.LoadSettings against the current user's real registry
 * and history file. ClearSettings and History are shared with GatewayTests. Tests that read
 * Database fields set or reload them first, because the fields are static and shared.
 */
using System;
using System.IO;
using Xunit;

public class DatabaseTests
{
	internal static void ClearSettings()
	{
		// Passing false makes a missing tree no error. Both trees are removed so LoadSettings
		// falls back to its defaults.
		Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\GalriFen", false);
		Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Internet Explorer\LowRegistry\GalriFen", false);
	}

	internal static string[] History()
	{
		string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("GalriFen", Path.Combine("DesktopSMS", "History.txt")));
		// A missing file counts as zero lines, so before-and-after counts work on a fresh profile.
		return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
	}

	[Fact]
	public void LoadSettingsReadsSavedValuesElseDefaults()
	{
		// From an empty registry, LoadSettings is expected to give the defaults and also to write
		// ForceClose as "No".
		ClearSettings();
		Registry.LoadSettings();
		Assert.Equal("44", Database.DefaultCountryCode);
		Assert.False(Database.RequestDeliveryReceipts);
		Assert.Equal("", Database.Username);
		Assert.Equal("Name", Database.OutgoingNumber);
		Assert.Equal("support@smsprovider.example", Database.Branding_Email);
		Assert.Equal("No", Registry.GetSetting("GalriFen", "DesktopSMS", "ForceClose", ""));

		// A saved country code of "0" is expected to load as empty. That turns off the
		// leading-zero rewrite in ConvertRecipientsToDestinationAddresses.
		Registry.SaveSetting("GalriFen", "DesktopSMS", "DefaultCountryCode", "0");
		Registry.SaveSetting("GalriFen", "DesktopSMS", "RequestDeliveryReceipts", "Yes");
		Registry.SaveSetting("GalriFen", "DesktopSMS", "Username", "alice");
		Registry.SaveSetting("GalriFen", "DesktopSMS", "OutgoingNumber", "Shop");
		Registry.SaveSetting("GalriFen", "DesktopSMS", "Balance", "12");
		Registry.LoadSettings();
		Assert.Equal("", Database.DefaultCountryCode);
		Assert.True(Database.RequestDeliveryReceipts);
		Assert.Equal("alice", Database.Username);
		Assert.Equal("Shop", Database.OutgoingNumber);
		Assert.Equal("12", Database.Balance);
	}

	[Fact]
	public void RecipientsBecomeNamesAndInternationalNumbers()
	{
		// Set directly so the result does not depend on whatever an earlier test saved.
		Database.DefaultCountryCode = "44";
		string[] converted = Database.ConvertRecipientsToDestinationAddresses("07700 900123, +44 (7700) 900-456,0033612345678");
		Assert.Equal("07700 900123,+44 (7700) 900-456,0033612345678", converted[0]);
		Assert.Equal("447700900123,447700900456,33612345678", converted[1]);

		Exception bad = Assert.Throws<Exception>(delegate { Database.ConvertRecipientsToDestinationAddresses("07700 900123, Bob"); });
		Assert.Contains("Bob", bad.Message);
		// Empty and comma-only input give two empty strings rather than an exception.
		Assert.Equal(new string[] { "", "" }, Database.ConvertRecipientsToDestinationAddresses(""));
		Assert.Equal(new string[] { "", "" }, Database.ConvertRecipientsToDestinationAddresses(" , "));
	}

	[Fact]
	public void LengthCountsExtensionCharactersTwice()
	{
		Assert.Equal(5, Database.CalculateLengthOfSMS("Hello"));
		Assert.Equal(10, Database.CalculateLengthOfSMS("€[]{}"));
	}

	[Fact]
	public void HistoryGainsOneTabSeparatedLine()
	{
		int before = History().Length;
		// The timestamp field (fields[0]) is not compared because it changes on every run.
		Database.AddMessageToHistory("447700900123", "Ann", "Name", "ur1", true, "two\r\nlines");
		string[] lines = History();
		Assert.Equal(before + 1, lines.Length);
		string[] fields = lines[lines.Length - 1].Split('\t');
		Assert.Equal(new string[] { "447700900123", "Ann", "Name", "ur1", "True", "two  lines" }, new string[] { fields[1], fields[2], fields[3], fields[4], fields[5], fields[6] });
	}
}
