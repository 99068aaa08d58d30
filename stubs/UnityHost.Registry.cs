// The host's part (not Unity API) for the Windows registry stand-in: the keys and values the
// program finds there. Keys are full paths (HKEY_LOCAL_MACHINE\SOFTWARE\...), compared without
// case; a key exists when it is in the table or is the parent of one that is.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class UnityHost
{
    /// <summary>Key path to its values. Reading a path through the indexer makes the key (empty), so
    /// <c>UnityHost.RegistryValues[path][name] = value</c> sets a value.</summary>
    public sealed class RegistryTable : Dictionary<string, Dictionary<string, object>>
    {
        public RegistryTable() : base(StringComparer.OrdinalIgnoreCase) { }

        public new Dictionary<string, object> this[string path]
        {
            get
            {
                string key = path.Trim('\\');
                if (!TryGetValue(key, out var values))
                {
                    values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    base[key] = values;
                }
                return values;
            }
            set => base[path.Trim('\\')] = new Dictionary<string, object>(value ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase);
        }
    }

    static readonly RegistryTable registryValues = new RegistryTable();
    static readonly bool registryResetHooked = HookRegistryReset();

    /// <summary>The registry's keys and values (empty after a reset).</summary>
    public static RegistryTable RegistryValues => registryValues;

    public static void SetRegistryValue(string keyPath, string name, object value) => registryValues[keyPath][name] = value;

    internal static bool RegistryKeyExists(string path)
    {
        path = path.Trim('\\');
        return registryValues.ContainsKey(path) || registryValues.Keys.Any(k => k.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The path as the table spells it (for the key's Name).</summary>
    internal static string RegistryKeyPath(string path)
    {
        path = path.Trim('\\');
        var known = registryValues.Keys.FirstOrDefault(k => string.Equals(k, path, StringComparison.OrdinalIgnoreCase));
        return known ?? path;
    }

    static bool HookRegistryReset()
    {
        World.Resetting += () => registryValues.Clear();
        return true;
    }
}
