/*
 * Helpers for reading and writing string values in the Windows registry. GetSetting and
 * SaveSetting place values under HKEY_CURRENT_USER\Software\company\section, so company "A" and
 * section "B" give Software\A\B.
 */
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security;
namespace SHDocVw
{
    public class Registry
    {
        public static string GetKeyValue(RegistryKey root, string path, string name, string defaultValue)
        {
            // A missing subkey returns defaultValue without throwing, and a missing value falls
            // back to defaultValue through GetValue.
            var key = root.OpenSubKey(path);
            if (key == null)
                return defaultValue;
            using (key)
                return key.GetValue(name, defaultValue).ToString();
        }
        public static string GetKeyValue(RegistryKey root, string path, string name)
        {
            return GetKeyValue(root, path, name, "");
        }
        public static void SetKeyValue(RegistryKey root, string path, string name, object val)
        {
            // CreateSubKey makes any missing part of the path, and the key is then reopened
            // writable for SetValue.
            root.CreateSubKey(path).Close();
            var key = root.OpenSubKey(path, true);
            key.SetValue(name, val);
            key.Close();
        }
        public static string GetSetting(string company, string section, string name, string defaultValue)
        {
            return GetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\" + company + "\\" + section, name, defaultValue);
        }
        public static void SaveSetting(string company, string section, string name, string value)
        {
            SetKeyValue(Microsoft.Win32.Registry.CurrentUser, "Software\\" + company + "\\" + section, name, value);
        }
    }
}
