// Stand-in for the .NET Framework's regasm.exe, which is not on this machine: loads the assembly it is
// given and writes HKEY_CLASSES_ROOT\CLSID\{guid} and its InprocServer32 key for each public class
// marked ComVisible(true) with a Guid, as regasm does for COM to create the class.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

public class RegAsm
{
    public static int Main(string[] args)
    {
        Assembly assembly;
        try
        {
            assembly = Assembly.LoadFrom(args[0].Replace('\\', Path.DirectorySeparatorChar));
        }
        catch (Exception e)
        {
            Console.WriteLine("RegAsm : error : unable to load " + string.Join(" ", args) + ": " + e.Message);
            return 100;
        }
        foreach (Type type in assembly.GetExportedTypes())
        {
            object[] visible = type.GetCustomAttributes(typeof(ComVisibleAttribute), false);
            object[] guid = type.GetCustomAttributes(typeof(GuidAttribute), false);
            if (!type.IsClass || visible.Length == 0 || !((ComVisibleAttribute)visible[0]).Value || guid.Length == 0)
                continue;
            string clsid = "{" + ((GuidAttribute)guid[0]).Value + "}";
            RegistryKey key = Registry.ClassesRoot.CreateSubKey("CLSID\\" + clsid);
            key.SetValue("", type.FullName);
            RegistryKey server = key.CreateSubKey("InprocServer32");
            server.SetValue("", "mscoree.dll");
            server.SetValue("Class", type.FullName);
            server.SetValue("Assembly", assembly.FullName);
            server.SetValue("CodeBase", assembly.CodeBase);
            server.Close();
            key.Close();
            Console.WriteLine("Registered " + type.FullName + " as " + clsid);
        }
        return 0;
    }
}
