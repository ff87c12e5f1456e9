/*
 * Sends an SMS from the UI. It first ensures credentials exist, then resolves the recipients and
 * picks a source address. It then runs the gateway request on a worker thread while a modal
 * progress dialog blocks the calling thread. The worker parses the per-recipient result codes and
 * reports each one through the dialog. It records successes in the history, refreshes the balance
 * and hands a summary to `SendDone`. `FixTooMuchText` trims message boxes back to the 459-unit
 * limit.
 */
using System;

using DesktopSMS;
using DesktopSMSToolbar;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;

public class GuiFunctions
{
	public static DesktopSMS.Main MainForm;
	public static void GuiSendSMS(string destinations, string message, bool isFlash, IWin32Window sender)
	{
		Registry.LoadSettings();
		// If the credentials are empty, the Login dialog is shown. The send is abandoned unless
		// that dialog filled them in.
		if (Database.Username.Length == 0 || Database.Password.Length == 0)
		{
			MessageBox.Show("You must logon before you can send messages", "Desktop SMS Sender", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			DesktopSMSToolbar.Login frm = new DesktopSMSToolbar.Login();
			frm.ShowDialog();
			if (Database.Username.Length == 0 || Database.Password.Length == 0)
				return;
		}

		string Destination = "";
		try
		{
			// Element 0 replaces `destinations` with the names and element 1 gives the addresses.
			// Both are later split on commas and indexed together, so position i in each must be
			// the same recipient.
			string[] addresses = Database.ConvertRecipientsToDestinationAddresses(destinations);
			Destination = addresses[1];
			destinations = addresses[0];
		}
		catch (Exception bad)
		{
			MessageBox.Show(bad.Message);
			return;
		}

		if (Destination.Equals(string.Empty))
		{
			MessageBox.Show("You must enter a destination for this SMS");
			return;
		}

		if (message.Equals(string.Empty))
		{
			MessageBox.Show("You must type a message to send");
			return;
		}

		string SourceAddress = "Name";
		string SourceHash = "";
		int SourceTypeOfNumber = -1;
		// With both a number and its hash, the request carries the hash. Otherwise a non-numeric
		// value of at most 11 characters is sent with number type 5. In every other case `"Name"`
		// is sent with type -1, which `SendSMS` leaves out of the request.
		if (Database.OutgoingNumber.Length > 0 && Database.OutgoingNumberHash.Length > 0)
		{
			SourceAddress = Database.OutgoingNumber;
			SourceHash = Database.OutgoingNumberHash;
		}
		else if (Database.OutgoingNumber.Length > 0 && Database.OutgoingNumber.Length <= 11 && !Database.AllNumeric(Database.OutgoingNumber))
		{
			SourceAddress = Database.OutgoingNumber;
			SourceTypeOfNumber = 5;
		}


		string UserReference = Database.GetUniqueUserReference();

		DesktopSMSToolbar.SendProgress frmProg = new DesktopSMSToolbar.SendProgress();

		frmProg.SetText("Sending Message(s)...");
		// The worker updates `frmProg` while `ShowDialog` at the end blocks this method.
		// `UpdateTimerInterval` therefore runs only after the dialog closes.
		Thread thrd = new Thread(delegate()
		{
			string resp = WebFetch.SendSMSSimple("D", Database.Username, Database.Password, Destination, SourceAddress, SourceHash, SourceTypeOfNumber, isFlash, Database.RequestDeliveryReceipts, UserReference, message);
			string messageForMsgBox = "";

			// Responses of three characters or fewer, including the empty string from a failed
			// request, count as a communication failure.
			if (resp.Length > 3)
			{
				//handle silly web host CGI errors
				if (resp.Substring(0, 3).Equals("ERR"))
						resp = "OK" + resp.Substring(3);
				// The rewrite above turns `"ERR -10"` from `SendSMS` into `"OK -10"`, so mapped
				// HTTP failures are parsed as ordinary codes. Any text from `"UR:"` onward is
				// dropped before splitting.
				int urPos = resp.IndexOf("UR:");
				if (urPos >= 0)
				{
					resp = resp.Substring(0, urPos).Trim();
				}
				if (resp.Length > 3 && resp.Substring(0, 3).Equals("OK "))
				{
					resp = resp.Substring(3).Trim();
					string[] codes = resp.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
					string[] names = destinations.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
					string[] dests = Destination.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
					// With fewer codes than names, the last code is repeated to fill the gap. For
					// example, three names with `"5 -15"` becomes `"5 -15 -15"`. Zero codes leave
					// `messageForMsgBox` empty.
					int namesCodesDelta = names.Length - codes.Length;
					if (codes.Length > 0)
					{
						if (namesCodesDelta < 0)
						{
							messageForMsgBox = "An error occurred";
							frmProg.SetText("Error sending messages");
							//should never happen
						}
						else if (namesCodesDelta > 0)
						{
							for (int i = 0; i < namesCodesDelta; i++)
							{
								resp += " " + codes[codes.Length - 1];
							}
							codes = resp.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
							namesCodesDelta = 0;
						}
						if (namesCodesDelta == 0)
						{
							int successCount = 0;
							for (int i = 0; i < codes.Length; i++)
							{
								string code = codes[i];
								int codeInt;
								// Non-numeric codes count as -20, and any positive code counts as
								// success. Zero and unlisted negatives fail without any progress
								// text.
								if (!int.TryParse(code, out codeInt))
									codeInt = -20;
								if (codeInt > 0)
									codeInt = 100;
								switch (codeInt)
								{
									case 100:
										frmProg.SetText("Message successfully sent to " + names[i].Trim());
										successCount++;
										break;
									case -25:
										frmProg.SetText("Unable to send message to " + names[i].Trim() + " - Request Error");
										break;
									case -20:
										frmProg.SetText("Unable to send message to " + names[i].Trim() + " - Server Error, please retry");
										break;
									case -15:
										frmProg.SetText("Unable to send message to " + names[i].Trim() + " - Invalid Destination or Destination not covered");
										break;
									case -10:
										frmProg.SetText("Unable to send message to " + names[i].Trim() + " - Invalid Username/Password");
										break;
									case -5:
										frmProg.SetText("Unable to send message to " + names[i].Trim() + " - Not enough credit");
										break;
								}
								if (codeInt == 100)
									Database.AddMessageToHistory(dests[i].Trim(), names[i].Trim(), SourceAddress, UserReference, Database.RequestDeliveryReceipts, message);
							}
							if (successCount == codes.Length)
							{
								if (codes.Length > 1)
									messageForMsgBox = "All messages sent successfully";
								else
									messageForMsgBox = "Message sent successfully";
							}
							else
							{
								if (codes.Length > 1)
								{
									if (successCount == 0)
										messageForMsgBox = "Error sending messages";
									else
										messageForMsgBox = successCount.ToString() + "/" + codes.Length.ToString() + " messages sent successfully";
								}
								else
								{
									messageForMsgBox = "Error sending message";
								}
							}
						}
					}
				}
			}
			else
			{
				messageForMsgBox = "Unable to communicate with server";
				frmProg.SetText("Unable to communicate with server");
			}
			//display message
			if (messageForMsgBox.Length == 0)
			{
				messageForMsgBox = "Error Sending Message(s)";
				frmProg.SetText("Error Sending Message(s)");
			}
			// Runs on the worker thread before the dialog is told the send is done.
			Database.UpdateBalance();
			frmProg.SendDone(messageForMsgBox);
			return;
		});
		thrd.Start();
		frmProg.ShowDialog(sender);
		Database.UpdateTimerInterval();
	}

	public static void FixTooMuchText(TextBox t)
	{
		// The excess is removed just before the caret. For example, a length of 462 with the caret
		// at 100 removes positions 97–99 and puts the caret at 97. If the caret sits before the
		// excess, it moves to the end and the excess is cut from there.
		if (Database.CalculateLengthOfSMS(t.Text) > 459)
		{
			int i = t.SelectionStart - (Database.CalculateLengthOfSMS(t.Text) - 459);
			if (i < 0)
			{
				t.SelectionStart = t.Text.Length;
				i = t.Text.Length;
			}
			t.Text = t.Text.Substring(0, t.SelectionStart - (Database.CalculateLengthOfSMS(t.Text) - 459)) + t.Text.Substring(t.SelectionStart);
			// The cut may split a `"\r\n"` pair, so any lone half is removed afterwards.
			t.Text = StripSingleLineBreakCharacters(t.Text);
			if (i > t.TextLength)
				i = t.TextLength;
			t.SelectionStart = i;
			t.ScrollToCaret();
		}
	}

	/// <summary>
	/// The same trimming for a ComboBox, without scrolling to the caret.
	/// </summary>
	public static void FixTooMuchText(ComboBox t)
	{
		if (Database.CalculateLengthOfSMS(t.Text) > 459)
		{
			int i = t.SelectionStart - (Database.CalculateLengthOfSMS(t.Text) - 459);
			if (i < 0)
			{
				t.SelectionStart = t.Text.Length;
				i = t.Text.Length;
			}
			t.Text = t.Text.Substring(0, t.SelectionStart - (Database.CalculateLengthOfSMS(t.Text) - 459)) + t.Text.Substring(t.SelectionStart);
			t.Text = StripSingleLineBreakCharacters(t.Text);
			if (i > t.Text.Length)
				i = t.Text.Length;
			t.SelectionStart = i;
		}
	}

	private static string StripSingleLineBreakCharacters(string s)
	{
		//remove all chr(10) without a preceeding chr(13)
		s = Regex.Replace(s, @"(?<!\r)\n", "");
		//remove all chr(13) without a following chr(10)
		s = Regex.Replace(s, @"\r(?!\n)", "");
		return s;
	}
}
