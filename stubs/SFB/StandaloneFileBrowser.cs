// Stand-in for StandaloneFileBrowser (namespace SFB): the native open/save dialogs are the host's.
// Each dialog takes the next answer the host queued (UnityHost.AnswerFileDialog); with none queued
// it is cancelled (no paths, or "" for a save). Each call is recorded (UnityHost.FileDialogsShown).
namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>The chosen file(s); an empty array when cancelled.</summary>
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            var answer = UnityHost.ShowFileDialog(UnityHost.FileDialogKind.OpenFile, title, directory, null,
                string.IsNullOrEmpty(extension) ? new string[0] : new[] { extension }, multiselect);
            return multiselect || answer.Length <= 1 ? answer : new[] { answer[0] };
        }

        /// <summary>The chosen folder(s); an empty array when cancelled.</summary>
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            var answer = UnityHost.ShowFileDialog(UnityHost.FileDialogKind.OpenFolder, title, directory, null, new string[0], multiselect);
            return multiselect || answer.Length <= 1 ? answer : new[] { answer[0] };
        }

        /// <summary>The chosen path; "" when cancelled.</summary>
        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            var all = new System.Collections.Generic.List<string>();
            if (extensions != null)
                foreach (var filter in extensions)
                    if (filter.Extensions != null) all.AddRange(filter.Extensions);
            var answer = UnityHost.ShowFileDialog(UnityHost.FileDialogKind.SaveFile, title, directory, defaultName, all.ToArray(), false);
            return answer.Length > 0 ? answer[0] ?? "" : "";
        }
    }
}
