// Stand-in for UnifiedIO (a cross-platform file API) on System.IO: a relative path is taken under
// Application.persistentDataPath, an absolute path is used as it is.
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnifiedIO
{
    internal static class Paths
    {
        internal static string Full(string path) => Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
    }

    public static class File
    {
        public static bool Exists(string path) => !string.IsNullOrEmpty(path) && System.IO.File.Exists(Paths.Full(path));

        /// <summary>The file's text; throws when it can't be read.</summary>
        public static string ReadText(string path) => System.IO.File.ReadAllText(Paths.Full(path));

        /// <summary>Writes (replaces) the file; its folder must exist.</summary>
        public static void WriteText(string path, string text) => System.IO.File.WriteAllText(Paths.Full(path), text ?? "");
    }

    public static class Directory
    {
        public static bool Exists(string path) => !string.IsNullOrEmpty(path) && System.IO.Directory.Exists(Paths.Full(path));

        /// <summary>Makes the folder and any missing parents.</summary>
        public static void Create(string path) => System.IO.Directory.CreateDirectory(Paths.Full(path));

        /// <summary>The names (not paths) of the folder's subfolders.</summary>
        public static string[] GetDirectories(string path) =>
            System.IO.Directory.GetDirectories(Paths.Full(path)).Select(Path.GetFileName).ToArray();

        /// <summary>Deletes the folder with everything in it.</summary>
        public static void Delete(string path) => System.IO.Directory.Delete(Paths.Full(path), true);
    }
}
