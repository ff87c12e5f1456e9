/*
 * Provides HTTP GET helpers and the two gateway calls. `HttpGet` turns an HTTP error status into
 * an exception whose message is just the status number. `SendSMS` maps such numbers into `"ERR"`
 * strings, which `GuiSendSMS` parses as result codes. Message text passes through
 * `getWinLatinString` and then `convertToGSM` before URL encoding.
 */
using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Web;

public class WebFetch
{

	public static string HttpGet(string url)
	{
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

		string responseText;

		try
		{
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();

			StreamReader sr = new StreamReader(response.GetResponseStream());
			responseText = sr.ReadToEnd();
			response.Close();
		}
		catch (Exception e)
		{
			string s = e.Message;
			// 38 is the length of this prefix. For example, `"...error: (404) Not Found."` throws
			// an exception whose message is `"404"`. Any other failure returns an empty string.
			if (s != null && s.StartsWith("The remote server returned an error: (", StringComparison.Ordinal))
			{
				int i = s.Substring(38).IndexOf(")");
				if (i > 0)
				{
					throw new Exception(s.Substring(38, i));
				}
			}

			responseText = "";
		}



		return responseText;
	}

	/// <summary>
	/// A thrown error is retried while `retry` is above 1, and an empty body while it is above 0.
	/// With `retry` 1, as both callers pass, an error is rethrown at once and an empty body gets
	/// one more attempt.
	/// </summary>
	public static string HttpGet(string url, int retry)
	{
		string ret = "";
		try
		{
			ret = HttpGet(url);
		}
		catch (Exception bad)
		{
			if (retry > 1)
				return HttpGet(url, retry - 1);
			else
				throw bad;
		}
		if (retry > 0)
		{
			if (ret.Length == 0)
				return HttpGet(url, retry - 1);
		}
		return ret;
	}

	public static bool Authenticate(string Username, string Password, out int errorCode)
	{
		string url = "UN=" + HttpUtility.UrlEncode(Username) + "&P=" + HttpUtility.UrlEncode(Password) + "&V=" + HttpUtility.UrlEncode(Application.ProductVersion);
		string resp = "";
		errorCode = 0;
		try
		{
			resp = WebFetch.HttpGet("http://smsauth.example/cgi-bin/desktopsms/authenticate.cgi?" + url, 1);
		}
		catch (Exception bad)
		{
			MessageBox.Show(bad.ToString());
			return false;
		}
		// Quoted values are split on `'"'`, so `OK "a" "b" "c" 1` gives `["", "a", " ", "b", " ",
		// "c", " 1"]`. The three values are at indices 1, 3 and 5, and index 6 holds the update
		// flag.
		if (resp.Length >= 5)
		{
			if (resp.Substring(0, 3).Equals("OK "))
			{
				string[] fields = resp.Substring(3).Split(new char[] { '\"' });
				//ok, set url and email
				if (fields.Length >= 7)
				{
					Registry.SaveSetting("GalriFen", "DesktopSMS", "URL", fields[1]);
					Registry.SaveSetting("GalriFen", "DesktopSMS", "Email", fields[3]);
					Registry.SaveSetting("GalriFen", "DesktopSMS", "HelpURL", fields[5]);
					if (fields[6].Equals(" 1"))
					{
						MessageBox.Show("Software update found. Please visit " + fields[1] + " to download upgrade.");
					}

					return true;
				}
				return false;
			}
			else if (resp.Substring(0, 4).Equals("ERR "))
			{
				// `Val` reads the leading number, so `"ERR -10"` sets `errorCode` to -10.
				errorCode = (int)Microsoft.VisualBasic.Conversion.Val(resp.Substring(4));
				return false;
			}
		}
		return false;
	}

	public static string SendSMS(string SystemType, string Username, string Password, string DestinationAddress, string SourceAddress, string SourceHash, int SourceAddressNumberType, int DataCodingScheme, int DeliveryReceiptRequest, string UserReference, int ValidityPeriod, string Message)
	{
		string GETurl = "";
		GETurl += "S=" + HttpUtility.UrlEncode(SystemType);
		GETurl += "&UN=" + HttpUtility.UrlEncode(Username);
		GETurl += "&P=" + HttpUtility.UrlEncode(Password);
		GETurl += "&DA=" + HttpUtility.UrlEncode(DestinationAddress);
		GETurl += "&SA=" + HttpUtility.UrlEncode(SourceAddress);
		// Optional fields are left out at these values: type -1, coding 1, receipt 0, an empty
		// reference or hash, and validity 1440.
		if (SourceAddressNumberType != -1)
			GETurl += "&ST=" + HttpUtility.UrlEncode(SourceAddressNumberType.ToString());
		if (DataCodingScheme != 1)
			GETurl += "&DC=" + HttpUtility.UrlEncode(DataCodingScheme.ToString());
		if (DeliveryReceiptRequest != 0)
			GETurl += "&DR=" + HttpUtility.UrlEncode(DeliveryReceiptRequest.ToString());
		if (!UserReference.Equals(string.Empty))
			GETurl += "&UR=" + HttpUtility.UrlEncode(UserReference);
		if (!SourceHash.Equals(string.Empty))
			GETurl += "&SCODE=" + HttpUtility.UrlEncode(SourceHash);
		if (ValidityPeriod != 1440)
			GETurl += "&V=" + HttpUtility.UrlEncode(ValidityPeriod.ToString());

		GETurl += "&M=" + HttpUtility.UrlEncode(CharSetConverter.convertToGSM(CharSetConverter.getWinLatinString(Message)));

		string resp = "";
		try
		{
			resp = WebFetch.HttpGet("http://smsgateway.example:9001/HTTPSMS?" + GETurl, 1);
		}
		catch (Exception ex)
		{
			// Only numeric messages, meaning status codes from `HttpGet`, are mapped. Anything
			// else yields an empty string, which the caller reports as a communication failure.
			int HTTPError;
			if (int.TryParse(ex.Message, out HTTPError))
			{
				switch (HTTPError)
				{
					case 401:		//unauthorized
						resp = "ERR -10";
						break;
					case 503:		//too busy
						resp = "ERR -15";
						break;
					case 402:		//pay required
						resp = "ERR -5";
						break;
					case 500:
						resp = "ERR -20";
						break;
					case 400:
						resp = "ERR -25";
						break;
					default:
						resp = "";
						break;
				}
			}
			else
			{
				resp = "";
			}
		}
		return resp;
	}

	public static string SendSMSSimple(string SystemType, string Username, string Password, string DestinationAddress, string SourceAddress, string SourceHash, int SourceAddressNumberType, bool useFlash, bool DeliveryReceipt, string UserReference, string Message)
	{
		// Flash selects coding 7 instead of 6, and a receipt request sends 1. Validity is fixed at
		// 1440, so it is always omitted from the request.
		int dcs = 6;
		if (useFlash)
			dcs = 7;
		int dr = 0;
		if (DeliveryReceipt)
			dr = 1;
		return SendSMS(SystemType, Username, Password, DestinationAddress, SourceAddress, SourceHash, SourceAddressNumberType, dcs, dr, UserReference, 1440, Message);
	}

}
