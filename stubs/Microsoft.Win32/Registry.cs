// Stand-in for the Windows registry API (Microsoft.Win32.Registry and RegistryKey) as 001's
// RegistryEditorSearcher reads it: keys and values come from the host's settings
// (UnityHost.RegistryValues). Read-only. Program.csproj drops the framework's own
// Microsoft.Win32.Registry reference so that these are the ones the project sees.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey LocalMachine = new RegistryKey("HKEY_LOCAL_MACHINE");
    }

    public sealed class RegistryKey : IDisposable
    {
        readonly string name;
        bool disposed;

        internal RegistryKey(string name) { this.name = name; }

        /// <summary>The key's full path, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Vendor.</summary>
        public string Name => Check(name);

        /// <summary>How many values the key holds.</summary>
        public int ValueCount => Values()?.Count ?? 0;

        /// <summary>The value, or null when the key has no value of that name.</summary>
        public object GetValue(string name)
        {
            var values = Values();
            return values != null && values.TryGetValue(name ?? "", out var value) ? value : null;
        }

        /// <summary>The names of the key's direct subkeys.</summary>
        public string[] GetSubKeyNames()
        {
            string prefix = Check(name) + "\\";
            return UnityHost.RegistryValues.Keys
                .Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(prefix.Length).Split('\\')[0])
                .Where(n => n.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>The subkey (a path below this key), or null when there is none.</summary>
        public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

        public RegistryKey OpenSubKey(string name, bool writable)
        {
            string path = Check(this.name) + "\\" + (name ?? "").Trim('\\');
            return UnityHost.RegistryKeyExists(path) ? new RegistryKey(UnityHost.RegistryKeyPath(path)) : null;
        }

        public void Close() => Dispose();

        public void Dispose() => disposed = true;

        public override string ToString() => name;

        Dictionary<string, object> Values()
        {
            Check(name);
            return UnityHost.RegistryValues.TryGetValue(name, out var values) ? values : null;
        }

        T Check<T>(T value)
        {
            if (disposed) throw new ObjectDisposedException("RegistryKey", "Cannot access a closed registry key.");
            return value;
        }
    }
}
