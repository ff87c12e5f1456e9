/*
 * Converts text between the sender's single-byte form and the form sent to the gateway, and back.
 * Characters in a safe set pass through unchanged. Other characters are looked up in two paired
 * tables. `gsmConChar` maps one character to one value. `uniCodeChar` maps one character to a
 * two-value sequence that starts with 27. A character found in neither table becomes a space.
 * `convertToGSM` and `convertToASCII` search the same tables in opposite directions, so any change
 * to a table affects both conversions.
 */
using System;
using System.Text;

public class CharSetConverter
{
	public CharSetConverter() { }

	public static void main(string[] args)
	{
	}


	public static string convertToASCII(byte[] inChars)
	{
		StringBuilder outStr = new StringBuilder();

		for (int i = 0; i < inChars.Length; i++)
		{
			// The byte is copied as a char with the same value.
			if (isCharInSafeRange(inChars[i]))
			{
				outStr.Append((char)inChars[i]);
				continue;
			}

			//if GSM dummy equivalent found replace 
			//with correspinding ASCII character

			char[] c = getASCIIReplacementCharacter((char)inChars[i]);
			if (c != null)
				outStr.Append(c[0]);
			else
			{
				// Bytes 27 and 0x3C, for example, match the `'['` pair. The `i++` then consumes
				// both bytes. A 27 that is last in the input, or is followed by an unmatched byte,
				// yields a space, and the next byte is processed on its own.
				c = (i + 1 < inChars.Length) ? getUnicodeASCIIReplacementCharacter((char)inChars[i], (char)inChars[i + 1]) : null;

				if (c != null)
				{
					outStr.Append(c[0]);
					i++;
				}
				else
				{
					outStr.Append(' ');
				}
			}
		}

		return outStr.ToString();
	}


	/// <summary>
	/// Values accepted here are copied unchanged in both directions. 36, 64, 95 and 91–96 fall
	/// outside the ranges, so those characters must go through the tables.
	/// </summary>
	public static bool isCharInSafeRange(int ch)
	{
   if(ch==10   //lf
   ||
      ch==18   //'@'
   || 
      (ch>=33 && ch<=35)  //chars  !",#
   ||
      (ch>=37 && ch <=63)  //chars %&'()*+,-./0-9:;<=>?
   ||
      (ch >=65 && ch <=90)  //chars A-Z
   ||
      (ch>=97 &&  ch <=122) // chars a-z
  ) return true;

		return false;
	}


	public static char[] getASCIIReplacementCharacter(char ch)
	{
		char[] asciiChar = new char[1];
		// Scans only the odd (second) entries from the end. Where several pairs share the same
		// second value, the last such pair in the table wins.
		for (int i = gsmConChar.Length - 1; i > 0; i = i - 2)
		{

			if (gsmConChar[i] == ch)
			{
				asciiChar[0] = (char)gsmConChar[i - 1];
				return asciiChar;
			}
		}


		return null;
	}

	public static char[] getUnicodeASCIIReplacementCharacter(char ch1, char ch2)
	{
		// Only sequences starting with 27 are looked up. The first pair whose second entry matches
		// `ch2` is returned.
		if (ch1 != 27)
			return null;

		char[] c = new char[1];

		for (int i = 1; i < uniCodeChar.Length; i = i + 2)
		{

			if (uniCodeChar[i] == ch2)
			{
				c[0] = (char)uniCodeChar[i - 1];
				return c;
			}
		}
		return null;
	}

	public static string convertToGSM(string _in)
	{
		string outStr = "";
		char[] inChars = _in.ToCharArray();
		for (int i = 0; i < inChars.Length; i++)
		{
			if (isCharInSafeRange(inChars[i]))
			{
				outStr += inChars[i];
				continue;
			}

			//if GSM dummy equivalent found replace 
			//with correspinding gsm character
			char[] c = getGSMReplacementCharacter(inChars[i]);
			if (c != null)
				outStr += c[0];
			else
			{
				// For example, `'['` is not in `gsmConChar`, so it is written as 27 followed by
				// 0x3C, which `convertToASCII` reads back as `'['`.
				c = getUnicodeReplacementCharacter(inChars[i]);
				if (c != null)
				{
					outStr += (char)27;
					outStr += c[0];
				}
				else
				{
					outStr += ' ';
				}
			}
		}

		return outStr;
	}


	public static char[] getGSMReplacementCharacter(char ch)
	{
		char[] gsmChar = new char[1];
		for (int i = 0; i < gsmConChar.Length; i = i + 2)
		{

			if (gsmConChar[i] == ch)
			{
				gsmChar[0] = (char)gsmConChar[i + 1];
				return gsmChar;
			}
		}

		return null;
	}

	public static char[] getUnicodeReplacementCharacter(char ch)
	{
		char[] c = new char[1];

		for (int i = 0; i < uniCodeChar.Length; i = i + 2)
		{

			if (uniCodeChar[i] == ch)
			{
				c[0] = (char)uniCodeChar[i + 1];
				return c;
			}
		}
		return null;
	}


	public static string getWinLatinString(string s)
	{
		// Line breaks are collapsed to a single `"\r"` before conversion.
		s = s.Replace(System.Environment.NewLine, "\r");
		char[] c = s.ToCharArray();
		string s2 = "";
		foreach (char c1 in c)
		{
			// Each char is converted on its own through windows-1252. Only a one-byte result is
			// kept, as the char with that byte's value; any other result becomes a space.
			byte[] b = System.Text.Encoding.Convert(System.Text.Encoding.UTF32, System.Text.Encoding.GetEncoding("windows-1252"), System.Text.Encoding.UTF32.GetBytes(new char[] { c1 }));
			if (b.Length == 1)
				s2 += (char)b[0];
			else
				s2 += " ";
		}
		return s2;
	}


	//the first byte is the ascii equivalent
	//followed by the GSM one.
	static int[] gsmConChar = {'$' , 0x02,
           '@' , 0x00,
           '_' , 0x11,
           0x8E, 0x5A,
           0x95, 0x06,
           0x96, 0x75,
           0x97, 0x75,
           0x98, 0x7E,
           0xA1, 0x40,
           0xA3, 0x01,
           0xA4, 0x24,
           0xA5, 0x03,
           0xA7, 0x5F,
           0xBF, 0x60,
           0xC0, 0x41,
           0xC1, 0x41,
           0xC2, 0x41,
           0xCD, 0x49,
           0xCE, 0x49,
           0xCF, 0x49,
           0xD0, 0x44,
           0xD1, 0x5D,
           0xD2, 0x4F,
           0xD3, 0x4F,
           0xD4, 0x4F,
           0xD5, 0x4F,
           0xD6, 0x5C,
           0xD8, 0x0B,
           0xD9, 0x55,
           0xDA, 0x55,
           0xDB, 0x55,
           0xDC, 0x5E,
           0xDD, 0x59,
           0xDF, 0x1E,
           0xE0, 0x7F,
           0xE1, 0x61,
           0xE2, 0x61,
           0xE3, 0x61,
           0xE4, 0x7B,
           0xE5, 0x0F,
           0xE6, 0x1D,
           0xE7, 0x63,
           0xE8, 0x04,
           0xE9, 0x05,
           0xEA, 0x65,
           0xEB, 0x65,
           0xEC, 0x07,
           0xED, 0x69,
           0xEE, 0x69,
           0xEF, 0x69,
           0xF0, 0x64,
           0xF1, 0x7D,
           0xF2, 0x08,
           0xF3, 0x6F,
           0xF4, 0x6F,
           0xF5, 0x6F,
           0xF6, 0x7C,
           0xF8, 0x0C,
           0xF9, 0x06,
           0xFA, 0x75,
           0xFB, 0x75,
           0xFC, 0x7E,
           0xFD, 0x79
		 };

	/// <summary>
	/// Each pair is a source character followed by the value written after a 27 prefix.
	/// </summary>
	static int[] uniCodeChar = {
           '[' , 0x3C,
           '\\' , 0x2F,
           ']' , 0x3E,
           '^' , 0x14,
           '{' , 0x28,
           '|' , 0x40,
           '}' , 0x29,
           '~' , 0x3D,
           0x80 , 0x65
         };
}
