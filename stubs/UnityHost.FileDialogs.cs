// The host's part (not Unity API) for the native file dialogs (StandaloneFileBrowser stand-in):
// the host queues what the user picks; each dialog shown takes the next answer, and is recorded.
using System.Collections.Generic;
using UnityEngine;

public static partial class UnityHost
{
    public enum FileDialogKind { OpenFile, OpenFolder, SaveFile }

    /// <summary>A dialog the program opened, and what it got.</summary>
    public sealed class FileDialogShown
    {
        public FileDialogKind Kind;
        public string Title;
        public string Directory;
        /// <summary>The suggested file name (save dialogs).</summary>
        public string DefaultName;
        /// <summary>The extensions offered, without dots.</summary>
        public string[] Extensions;
        public bool Multiselect;
        /// <summary>The paths answered; empty when cancelled.</summary>
        public string[] Answer;

        public override string ToString() => $"{Kind} '{Title}' -> [{string.Join(", ", Answer)}]";
    }

    static readonly Queue<string[]> fileDialogAnswers = new Queue<string[]>();
    static readonly List<FileDialogShown> fileDialogsShown = new List<FileDialogShown>();
    static readonly bool fileDialogResetHooked = HookFileDialogReset();

    /// <summary>Queues what the user picks in the next dialog: one or more paths, or none to cancel.</summary>
    public static void AnswerFileDialog(params string[] paths) => fileDialogAnswers.Enqueue(paths ?? new string[0]);

    /// <summary>The dialogs opened since the world was reset.</summary>
    public static IReadOnlyList<FileDialogShown> FileDialogsShown => fileDialogsShown;

    internal static string[] ShowFileDialog(FileDialogKind kind, string title, string directory, string defaultName, string[] extensions, bool multiselect)
    {
        var answer = fileDialogAnswers.Count > 0 ? fileDialogAnswers.Dequeue() : new string[0];
        fileDialogsShown.Add(new FileDialogShown
        {
            Kind = kind, Title = title, Directory = directory, DefaultName = defaultName,
            Extensions = extensions, Multiselect = multiselect, Answer = answer,
        });
        return (string[])answer.Clone();
    }

    static bool HookFileDialogReset()
    {
        World.Resetting += () => { fileDialogAnswers.Clear(); fileDialogsShown.Clear(); };
        return true;
    }
}
