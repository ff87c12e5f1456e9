/*
 * Wraps the Windows registry to read and write string settings under per-user and machine-wide
 * Software keys. GetSetting and SaveSetting build the key path from a company and section name,
 * and on OS major version 6 or later they also use a second per-user path. LoadSettings uses these
 * calls to fill the static fields of Database, applying defaults and normalising some values.
 * Reads go through GetKeyValue, and writes go through SetKeyValue.
 */
using System;
using System.Windows.Forms;
using BandObjectLib;
using Microsoft.Win32;

using System.Web;

using Microsoft.VisualBasic;

public class Registry
{


    /// <summary>
    /// Returns defaultValue when the subkey is missing or the named value is absent. Otherwise the
    /// stored value is converted with ToString, and the key is disposed once it has been read.
    /// </summary>
    public static string GetKeyValue(RegistryKey root, string path, string name, string defaultValue)
    {
        RegistryKey key = root.OpenSubKey(path);

        if (key == null)
            return defaultValue;
        else
            using (key)
                return key.GetValue(name, defaultValue).ToString();
    }


    public static string GetKeyValue(RegistryKey root, string path, string name)
    {
        return GetKeyValue(root, path, name, "");
    }


    public static void SetKeyValue(RegistryKey root, string path, string name, Object val)
    {
        // CreateSubKey ensures the path exists. Closing it and reopening with write access gives a
        // writable handle for SetValue.
        root.CreateSubKey(path).Close();
        RegistryKey key = root.OpenSubKey(path, true);
        key.SetValue(name, val);
        key.Close();
    }

    public static string GetSetting(string company, string section, string name, string defaultValue)
    {

        // The standard path's value, or defaultValue, becomes the fallback for the alternate path.
        // So a value under the alternate path wins whenever it exists.
        if (Environment.OSVersion.Version.Major >= 6)
            return GetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\Microsoft\\Internet Explorer\\LowRegistry\\" + company + "\\" + section, name, GetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\" + company + "\\" + section, name, defaultValue));
        else
            return GetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\" + company + "\\" + section, name, defaultValue);
    }

    public static string GetLMSetting(string company, string section, string name, string defaultValue)
    {
        return GetKeyValue(Microsoft.Win32.Registry.LocalMachine, "Software\\" + company + "\\" + section, name, defaultValue);
    }


    public static void SaveSetting(string company, string section, string name, string value)
    {

        // Writing to both paths keeps them in step, so GetSetting returns the saved value on
        // either OS branch.
        if (Environment.OSVersion.Version.Major >= 6)
            SetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\Microsoft\\Internet Explorer\\LowRegistry\\" + company + "\\" + section, name, value);

        SetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\" + company + "\\" + section, name, value);
    }


    //Reads apps settings from the registry and form local vars
    public static void LoadSettings()
    {
        // Val parses the leading number, so "44abc" gives 44 and "abc" gives 0. The result is
        // truncated to int and stored as text.
        Database.DefaultCountryCode = ((int)Conversion.Val(Registry.GetSetting("GalriFen", "DesktopSMS", "DefaultCountryCode", "44"))).ToString();

        if (Database.DefaultCountryCode.Length == 0)
            Database.DefaultCountryCode = "44";

        Database.RequestDeliveryReceipts = Registry.GetSetting("GalriFen", "DesktopSMS", "RequestDeliveryReceipts", "No").ToLower().Equals("yes");
        Database.Username = Registry.GetSetting("GalriFen", "DesktopSMS", "Username", "");
        Database.Password = Registry.GetSetting("GalriFen", "DesktopSMS", "Password", "");


        // A stored code that parsed to 0, such as "abc", ends up as an empty country code.
        if (Database.DefaultCountryCode.Equals("0"))
            Database.DefaultCountryCode = "";

        Database.OutgoingNumber = Registry.GetSetting("GalriFen", "DesktopSMS", "OutgoingNumber", "");

        if (Database.OutgoingNumber.Length == 0)
            Database.OutgoingNumber = "Name";

        Database.OutgoingNumberHash = Registry.GetSetting("GalriFen", "DesktopSMS", "OutgoingNumberHash", "");


        Database.Balance = Registry.GetSetting("GalriFen", "DesktopSMS", "Balance", "");


        //BRANDING
        Database.Branding_CompanyName = Registry.GetSetting("GalriFen", "DesktopSMS", "CompanyName", "GalriFen");
        Database.Branding_URL = Registry.GetSetting("GalriFen", "DesktopSMS", "URL", "http://www.smsprovider.example");
        Database.Branding_Email = Registry.GetSetting("GalriFen", "DesktopSMS", "Email", "support@smsprovider.example");
        Database.Branding_HelpURL = Registry.GetSetting("GalriFen", "DesktopSMS", "HelpURL", "http://help.smsprovider.example");

        // ForceClose is reset to "No" every time settings are loaded.
        Registry.SaveSetting("GalriFen", "DesktopSMS", "ForceClose", "No");
    }


}
