using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

// Forms made on several threads crash Mono's libgdiplus: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// A fresh folder for the stand-ins' files (IIS_STANDIN_DIR) and the IIS version in the
    /// registry, as stubs/iis-version.sh writes it.
    /// </summary>
    static class TestSupport
    {
        public static string NewStandInDir(int major, int minor)
        {
            string dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("IIS_STANDIN_DIR", dir);
            // FixPwd reads InetStp; 001_part reads the key and values its hidden strings name.
            SetVersion("Software\\Microsoft\\InetStp", "MajorVersion", "MinorVersion", major, minor);
            SetVersion(StringTable.Get(-1177858032), StringTable.Get(-1177853967), StringTable.Get(-1177853980), major, minor);
            return dir;
        }

        static void SetVersion(string path, string majorName, string minorName, int major, int minor)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(majorName, major, RegistryValueKind.DWord);
                key.SetValue(minorName, minor, RegistryValueKind.DWord);
            }
        }

        public static void WriteFile(string dir, string name, string text)
        {
            File.WriteAllText(Path.Combine(dir, name), text);
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return info.Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)FieldInfo(target, name).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            FieldInfo(target, name).SetValue(target, value);
        }

        static FieldInfo FieldInfo(object target, string name)
        {
            Type type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            return info;
        }
    }
}
