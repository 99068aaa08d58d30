/*
 * Windows registry helpers rooted at HKEY_LOCAL_MACHINE. GetAppInstalledPath reads one named value
 * from a key path and serves the Windows install lookup. SearchPath walks subkeys depth-first to
 * find a key by its full name, and PrintSubKeys logs names for debugging.
 */
using System;
using Debug = UnityEngine.Debug;

public static class RegistryEditorSearcher
{
     /// <summary>
     /// Logs at most the first ten subkey names.
     /// </summary>
     public static void PrintSubKeys(Microsoft.Win32.RegistryKey key)
    {
        string[] names = key.GetSubKeyNames();
        int count = 0;
        foreach (string name in names)
        {
            Debug.Log(name);
            count++;
            if (count >= 10)
                break;
        }
    }

    public static bool GetAppInstalledPath(string pathRootKey,String name ,out string path)
    {
        // path is cleared first so the out value is set on every return. False comes back when the
        // key is missing, has no values, or holds a non-string value whose cast throws; an absent
        // value name returns true with a null path, since GetValue then gives null.
        path = null;
        //start at LOCAL_MACHINE
        Microsoft.Win32.RegistryKey result = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pathRootKey);

        // get the key values
        if (result == null || result.ValueCount == 0)
        {
            UnityEngine.Debug.Log("Key empty, no values found inside this key");
            return false;
        }

        try
        {
            path = (string)result.GetValue(name);
            return true;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
        }
        return false;
    }

    public static Microsoft.Win32.RegistryKey SearchPath(Microsoft.Win32.RegistryKey root, string search_key)
    {

        if (root == null)
        {
            Debug.Log("Root null found");

            return null;
        }


        foreach (string name in root.GetSubKeyNames())
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rk = root.OpenSubKey(name, false))
                {
                    // RegistryKey.Name is the full path starting with the hive name, so search_key
                    // must be a full path.
                    if (rk.Name == search_key)
                    {
                        Debug.Log("Key Found at the path : " + rk.Name);
                        // rk is disposed when this using block ends, so the caller gets a key of
                        // its own.
                        return root.OpenSubKey(name, false);
                    }
                    else
                    {
                        Debug.Log("not found at " + name);
                        Microsoft.Win32.RegistryKey found = SearchPath(rk, search_key);
                        if (found != null)
                            return found;
                    }
                }
            }
            catch (System.Security.SecurityException)
            {
                // A subkey the process may not open is skipped, and the walk goes on with its
                // siblings.
                Debug.Log("exception found in SearchKey method");
            }
        }
        return null;
    }
}
