/*
 * Runs a modal file browser for choosing a path to open or to export to. Create builds the dialog
 * and calls Setup once, which wires the header, the pooled line objects and a FileSystemWatcher,
 * then opens a starting folder. Opening a folder fills currentDirectory_Infos with the visible
 * entries, sorts them by the header's current column and copies them onto the pooled lines.
 * Watcher events arrive on other threads, so they only raise a flag that Update acts on.
 * Confirming passes the chosen path to the caller's callback and closes only once that callback
 * reports success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FileBrowserDialog : Dialog
{
    [Header("File Browser Dialog")]
    [Header("Template")]
    [SerializeField]
    private FileBrowserLine lineTemplate;
    [Header("Mouse Cursor Textures")]
    [SerializeField]
    private Texture2D normalCursor;
    [SerializeField]
    private Texture2D resizeCursor;
    [Header("Texts")]
    [SerializeField]
    private TMP_InputField pathInputField;
    [SerializeField]
    private TMP_InputField fileNameInputField;
    [SerializeField]
    private TMP_Dropdown fileTypesDropdown;
    [SerializeField]
    private TextMeshProUGUI accessDeniedText;
    [Header("Localized Texts")]
    [SerializeField]
    private LocalizedTextMeshProUI confirmButtonLocalized;
    [SerializeField]
    private LocalizedTextMeshProUI cancelButtonLocalized;
    [Header("Buttons")]
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button forwardButton;
    [SerializeField]
    private Button upButton;
    [Header("Scroll Area")]
    [SerializeField]
    private Slider verticalSlider;
    [SerializeField]
    private Slider horizontalSlider;
    [SerializeField]
    private RectTransform contentTransform;
    [SerializeField]
    private RectTransform viewportTransform;
    [SerializeField]
    private FileBrowserHeader header;
    [SerializeField]
    private List<FileBrowserLine> fileBrowserLines;
    [Header("Icons")]
    [SerializeField]
    private FileBrowserIcons icons;
    [Header("Extension Filters")]
    [SerializeField]
    private IList<ExtensionFilter> extensionFilters;
    /// <summary>
    /// Watches only the folder being shown, since OpenDirectory moves its Path each time a folder
    /// opens.
    /// </summary>
    private readonly FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
    /// <summary>
    /// Visible entries of the current folder, in display order; index i here is drawn by
    /// fileBrowserLines[i]. The same list instance is handed to listSelection, so it is cleared and
    /// refilled in place rather than replaced.
    /// </summary>
    private readonly List<FileSystemInfo> currentDirectory_Infos = new List<FileSystemInfo>();
    private bool didSetup;
    /// <summary>
    /// Visited folders for the back and forward buttons; an entry is added only after a folder
    /// opens successfully.
    /// </summary>
    private readonly HistoryGeneric<DirectoryInfo> directoryHistory = new HistoryGeneric<DirectoryInfo>();
    /// <summary>
    /// Caller's handler: it receives the full chosen path and a callback through which it reports
    /// whether the dialog may close.
    /// </summary>
    private Action<string, Action<bool>> onConfirm;
    private DirectoryInfo currentDirectory;
    private ListSelection listSelection;
    /// <summary>
    /// Viewport bounds captured once in Start; ScrollToElement measures against this, so later
    /// changes to the viewport's size are not seen.
    /// </summary>
    private Rect viewportRect;
    /// <summary>
    /// Set from watcher threads and read and cleared in Update; volatile so the main thread sees
    /// the write.
    /// </summary>
    private volatile bool shouldRefresh;
    private bool isExport;
    /// <summary>
    /// Set by the onConfirm callback on success; waitForSuccessCallback polls it every frame.
    /// </summary>
    private bool hasReceivedSuccess;
    public Texture2D NormalCursorTexture
    {
        get
        {
            return normalCursor;
        }
    }
    public Texture2D ResizeCursorTexture
    {
        get
        {
            return resizeCursor;
        }
    }
    private void Start()
    {
        // Cached here rather than read in ScrollToElement each time a line is selected.
        viewportRect = viewportTransform.rect;
    }
    private void Update()
    {
        // Watcher events may fire several times in one frame; they all collapse into one refresh
        // on the main thread, where the UI may be touched.
        if (shouldRefresh)
        {
            RefreshCurrentDirectory();
            shouldRefresh = false;
        }
    }
    /// <summary>
    /// Parameters left at null or -1 keep the prefab's settings. onConfirm is stored after Setup,
    /// and the button texts are changed only when an ID is given.
    /// </summary>
    public static FileBrowserDialog Create(
        bool isExport,
        Action<string, Action<bool>> onConfirm,
        Action onCancel = null,
        string confirmTextID = null,
        string cancelTextID = null,
        string startingPath = null,
        string defaultFileName = null,
        float lineHeight = -1f,
        float headerHeight = -1f,
        IList<ExtensionFilter> extensionFilters = null,
        FileBrowserIcons icons = null
    )
    {
        FileBrowserDialog dialog = (FileBrowserDialog)Dialog.create("Dialogs/File Browser Dialog", null, onCancel, null, null, true);
        if (defaultFileName == null)
        {
            // With no default name, export starts from the localized "new-file" text and open
            // starts with an empty name.
            defaultFileName = isExport ? Language.Get("new-file") : "";
        }
        dialog.isExport = isExport;
        dialog.Setup(
            startingPath,
            defaultFileName,
            lineHeight,
            headerHeight,
            extensionFilters,
            icons
        );
        dialog.onConfirm = onConfirm;
        if (confirmTextID != null)
        {
            dialog.confirmButtonLocalized.SetID(confirmTextID);
        }
        if (cancelTextID != null)
        {
            dialog.cancelButtonLocalized.SetID(cancelTextID);
        }
        return dialog;
    }
    private void Setup(
        string startingPath = null,
        string defaultFileName = "New File",
        float lineHeight = -1f,
        float headerHeight = -1f,
        IList<ExtensionFilter> extensionFilters = null,
        FileBrowserIcons icons = null
    )
    {
        // The guard keeps handlers and watcher events from being subscribed twice and the dropdown
        // options from being added twice.
        if(didSetup)
        {
            return;
        }
        header.Setup();
        header.OnSortTypeChanged += SortTypeChanged;
        header.OnColumnWidthChanged += ColumnWidthChanged;
        header.OnColumnMoved += ColumnMoved;
        foreach (FileBrowserLine l in fileBrowserLines)
        {
            SetupLine(l);
        }
        // Built only after every existing line is wired, and around the shared entry list, so
        // index i always means entry i and line i.
        listSelection = new ListSelection(currentDirectory_Infos);
        if (extensionFilters != null)
        {
            // Filters and icons passed in replace the ones set on the prefab; they must be in
            // place before the dropdown is filled and the file name's extension is adjusted below.
            this.extensionFilters = extensionFilters;
        }
        if (icons != null)
        {
            this.icons = icons;
        }
        fileNameInputField.text = defaultFileName;
        fileTypesDropdown.AddOptions(ExtensionFiltersToListString());
        // The first filter in the dropdown adds its extension to the default name, even when the
        // dialog is not in export mode.
        changeFilenameExtensionOnExtensionChanged();
        SetHeaderHeight(headerHeight);
        SetLineHeight(lineHeight);
        directoryHistory.Clear();
        // A missing or empty starting path, or one that is not an existing folder, falls back to
        // the app's persistent data folder.
        if (string.IsNullOrEmpty(startingPath) || !OpenDirectory(startingPath))
        {
            OpenDirectory(GetDefaultPath());
        }
        // The history is cleared first and then given the opened folder as its only entry, so back
        // and forward both start disabled.
        directoryHistory.Add(currentDirectory);
        Refresh_Back_Forward_Buttons();
        fileSystemWatcher.Created += FileSystemWatcherChanged;
        fileSystemWatcher.Deleted += FileSystemWatcherChanged;
        fileSystemWatcher.Changed += FileSystemWatcherChanged;
        fileSystemWatcher.Renamed += FileSystemWatcherRenamed;
        fileSystemWatcher.NotifyFilter = NotifyFilters.FileName
                                       | NotifyFilters.DirectoryName
                                       | NotifyFilters.Attributes
                                       | NotifyFilters.Size
                                       | NotifyFilters.LastWrite
                                       | NotifyFilters.LastAccess
                                       | NotifyFilters.CreationTime
                                       | NotifyFilters.Security
                                       ;
        fileSystemWatcher.Filter = null;
        fileSystemWatcher.IncludeSubdirectories = false;
        // Turned on last, because the watcher's Path was set when OpenDirectory ran above.
        fileSystemWatcher.EnableRaisingEvents = true;
        didSetup = true;
    }
    public void SetHeaderHeight(float headerHeight)
    {
        // Zero or negative (the default -1) leaves the header as it is.
        if (headerHeight > 0)
        {
            header.SetHeight(headerHeight);
        }
    }
    public void SetLineHeight(float lineHeight)
    {
        // Sets the height of every column in the template and makes the header's image column as
        // wide as a line is tall. Only the template is changed; lines already made are not resized
        // here.
        if (lineHeight > 0)
        {
            foreach (FileBrowserColumn c in lineTemplate.Columns)
            {
                c.Height = lineHeight;
            }
            header.SetWidth(FileBrowserColumnType.Image, lineHeight);
        }
    }
    /// <summary>
    /// Lets code outside the header choose the sort: the header is updated, the entries are
    /// re-sorted, and the lines are redrawn without clearing the selection.
    /// </summary>
    public void SetSortType(FileBrowserColumnType columnType, SortType sortType)
    {
        header.SetSortType(columnType, sortType);
        SortContentDataBy(columnType, sortType);
        RefreshContentUI();
    }
    public void OpenSelected()
    {
        FileBrowserLine f = GetSelected();
        if (f != null)
        {
            OnFileBrowserLineDoubleClicked(f);
        }
    }
    public FileBrowserLine GetSelected()
    {
        // Reads the line at listSelection's index, so that index must be within fileBrowserLines;
        // null means the line there is not marked selected.
        FileBrowserLine l = fileBrowserLines[listSelection.CurrentIndex];
        if (l.IsSelected == false)
        {
            return null;
        }
        return l;
    }
    public void SelectNextLine(bool wrap = true)
    {
        // Nothing is listed, so there is no line to move to.
        if (currentDirectory_Infos.Count <= 0)
        {
            return;
        }
        // The index moves only when its line is already selected; otherwise the line at the
        // current index is selected without moving. For example, after a folder opens and the
        // selection is reset, the first press selects the current line instead of skipping it.
        if (fileBrowserLines[listSelection.CurrentIndex].IsSelected)
        {
            listSelection.Next(wrap);
        }
        SelectLine(fileBrowserLines[listSelection.CurrentIndex]);
        ScrollToElement(fileBrowserLines[listSelection.CurrentIndex].RectTransform);
    }
    public void SelectPreviousLine(bool wrap = true)
    {
        if (currentDirectory_Infos.Count <= 0)
        {
            return;
        }
        if (fileBrowserLines[listSelection.CurrentIndex].IsSelected)
        {
            listSelection.Previous(wrap);
        }
        SelectLine(fileBrowserLines[listSelection.CurrentIndex]);
        ScrollToElement(fileBrowserLines[listSelection.CurrentIndex].RectTransform);
    }
    public void PathInputEndEdit(string value)
    {
        // Pressing enter on an unchanged path does nothing. A path that is not an existing folder
        // puts the shown folder's path back into the field, and history is not changed.
        if (currentDirectory.FullName != value)
        {
            if (OpenDirectory(value))
            {
                directoryHistory.Add(currentDirectory);
                Refresh_Back_Forward_Buttons();
            }
            else
            {
                pathInputField.text = currentDirectory.FullName;
            }
        }
    }
    public void OnExtensionDropdownChanged()
    {
        // The list is rebuilt under the new filter; in export mode the file name also takes the
        // new filter's first extension.
        RefreshCurrentDirectory();
        if(isExport)
        {
            changeFilenameExtensionOnExtensionChanged();
        }
    }
    public void OnUpButtonClick()
    {
        // The root has no parent, so the button does nothing there; RefreshUpButton keeps it
        // disabled in that case.
        if (currentDirectory.Parent != null &&
            OpenDirectory(currentDirectory.Parent))
        {
            directoryHistory.Add(currentDirectory);
            Refresh_Back_Forward_Buttons();
        }
    }
    public void OnBackButtonClick()
    {
        // If the earlier folder cannot be opened, its history entry is dropped and the folder
        // still shown stays open.
        DirectoryInfo goTo = directoryHistory.Back();
        if(!OpenDirectory(goTo))
        {
            directoryHistory.RemoveCurrent();
            // The folder still shown took the removed entry's place; RemoveCurrent stepped before it.
            if (directoryHistory.Current != currentDirectory)
                directoryHistory.Forward();
        }
        Refresh_Back_Forward_Buttons();
    }
    public void OnForwardButtonClick()
    {
        DirectoryInfo goTo = directoryHistory.Forward();
        // A folder that can't be opened is removed from the history, so pressing forward again
        // moves on to the entry after it.
        if (!OpenDirectory(goTo))
        {
            directoryHistory.RemoveCurrent();
        }
        Refresh_Back_Forward_Buttons();
    }
    public override void OnConfirmButtonClick()
    {
        // The denied notice is up, so the folder could not be read and nothing is confirmed.
        if (accessDeniedText.gameObject.activeSelf)
        {
            // Cant save to a non-accessible directory
            InformationDialog.Create(Language.Get("file-browser-denied-directory"));
            return;
        }
        if(this.isExport)
        {
            // Only export checks for a clash. Names are compared exactly with ==, so "Data.txt"
            // and "data.txt" count as different names.
            IEnumerable<FileSystemInfo> fses = currentDirectory.EnumerateFileSystemInfos();
            foreach (FileSystemInfo fs in fses)
            {
                if (fs.Name == fileNameInputField.text) // overwriting existing
                {
                    // A system file with the chosen name is refused outright, before the directory
                    // check.
                    if (HasAttribute(fs, FileAttributes.System))
                    {
                        InformationDialog.Create(Language.Get("file-browser-overwrite-system-file"));
                        return;
                    }
                    // A folder with the same name is skipped and the scan goes on; if nothing else
                    // matches, the path is confirmed as it is.
                    if(HasAttribute(fs, FileAttributes.Directory))
                    {
                        // it is a directory, cant overwrite/be overwritten
                        continue;
                    }
                    // Overwriting needs the user's consent: endOnConfirmButtonClick runs only if
                    // the confirmation dialog is accepted.
                    ConfirmationDialog.Create(
                        string.Format(Language.Get("file-browser-ovewrite-existing-file"),
                            fileNameInputField.text),
                            endOnConfirmButtonClick
                    );
                    // no need to check dir again for checking more stuff, exit
                    return;
                }
            }
        }
        endOnConfirmButtonClick();
    }
    /// <summary>
    /// Does nothing unless the dialog is interactive. With no handler the dialog closes at once;
    /// otherwise closing waits for the handler to report success.
    /// </summary>
    private void endOnConfirmButtonClick()
    {
        if (isInteractive)
        {
            if (onConfirm == null)
            {
                animateBackwards();
            }
            else
            {
                // Started before onConfirm is called because the coroutine first clears
                // hasReceivedSuccess and runs up to its first yield at once. A handler that
                // reports success right away therefore sets the flag after it has been cleared,
                // and the dialog closes on the next frame.
                Coroutine waitForSuccessCallbackCoroutine = StartCoroutine(waitForSuccessCallback());
                onConfirm(
                    Path.Combine(currentDirectory.FullName, fileNameInputField.text),
                    delegate (bool success)
                    {
                        if (!success)
                        {
                            // Failure stops the wait and the dialog stays open, so the user can
                            // pick another name or folder. If the handler never calls back, the
                            // coroutine keeps waiting.
                            StopCoroutine(waitForSuccessCallbackCoroutine);
                        }
                        else
                        {
                            hasReceivedSuccess = true;
                        }
                    }
                );
            }
        }
    }
    private IEnumerator waitForSuccessCallback()
    {
        this.hasReceivedSuccess = false;
        while (!hasReceivedSuccess)
        {
            yield return null;
        }
        animateBackwards();
    }
    private void changeFilenameExtensionOnExtensionChanged()
    {
        // Uses the first extension of the selected filter. For example, "report.txt" under a
        // filter whose first extension is "csv" becomes "report.csv", and "archive" becomes
        // "archive.csv". An empty name, or a filter with no extensions, leaves the name as it is.
        string[] extensions = extensionFilters[fileTypesDropdown.value].Extensions;
        if (extensions != null && extensions.Length != 0)
        {

            string fileName = fileNameInputField.text;

            if (fileName != "")
            {
                string extension = extensions[0];
                // Filter extensions may be written with or without the dot; the dot is added here
                // before it is compared and appended.
                if (extension[0] != '.')
                {
                    extension = "." + extension;
                }

                if (!fileName.EndsWithFast(extension))
                {
                    // Only the part after the last dot is replaced, so "a.b.txt" becomes
                    // "a.b.csv".
                    int lastSeparator = fileName.LastIndexOf('.');
                    if (lastSeparator >= 0)
                    {
                        fileName = fileName.Remove(lastSeparator);
                    }
                    fileNameInputField.text = fileName + extension;
                }
            }
        }
    }
    private void Refresh_Back_Forward_Buttons()
    {
        // The property is assigned only when its value changes.
        if(backButton.interactable != directoryHistory.CanGoBack())
        {
            backButton.interactable = directoryHistory.CanGoBack();
        }
        if(forwardButton.interactable != directoryHistory.CanGoForward())
        {
            forwardButton.interactable = directoryHistory.CanGoForward();
        }
    }
    private void RefreshUpButton()
    {
        // Only the root of a drive has no parent, so the up button is disabled only there.
        bool interactable = (currentDirectory.Parent != null);
        if(upButton.interactable != interactable)
        {
            upButton.interactable = interactable;
        }
    }
    private void SetupLine(FileBrowserLine line)
    {
        line.OnClickEvent += OnFileBrowserLineClicked;
        line.OnDoubleClickEvent += OnFileBrowserLineDoubleClicked;
    }
    /// <summary>
    /// Checks that the path exists before building a DirectoryInfo, so only real folders become the
    /// current folder; history is left to the caller.
    /// </summary>
    private bool OpenDirectory(string path)
    {
        if(!Directory.Exists(path))
        {
            return false;
        }
        OpenDirectory(new DirectoryInfo(path));
        return true;
    }
    /// <summary>
    /// The boolean overload returns false only when the folder no longer exists, and then it leaves
    /// currentDirectory unchanged. If setting the path or the watcher throws, it still returns
    /// true: the list is emptied and the access-denied text is shown. Either way the list and the
    /// up button are refreshed.
    /// </summary>
    private bool OpenDirectory(DirectoryInfo directoryInfo)
    {
        bool accessDenied = false;
        try
        {
            if (!Directory.Exists(directoryInfo.FullName))
            {
                RefreshCurrentDirectory();
                // didnt change, pointed to directory doesnt exist, return false
                return false;
            }

            // Assigned before the watcher's Path, so even if that assignment throws, the folder
            // shown matches the path in the field.
            currentDirectory = directoryInfo;

            pathInputField.text = currentDirectory.FullName;
            fileSystemWatcher.Path = currentDirectory.FullName;
            accessDenied = false;
        }
        catch
        {
            accessDenied = true;
        }
        finally
        {
            RefreshCurrentDirectory(accessDenied);
            RefreshUpButton();
        }
        return true;
    }
    private void RefreshCurrentDirectory(bool accessDenied = false)
    {
        try
        {
            // When the caller already knows the folder can't be read, enumeration is skipped and
            // the finally block shows an empty, denied folder.
            if (!accessDenied)
            {
                // If the folder disappeared, for example after a watcher event, the nearest folder
                // above it that still exists is opened.
                if (!Directory.Exists(currentDirectory.FullName))
                {
                    DirectoryInfo parent = currentDirectory.Parent;
                    while (parent != null && !Directory.Exists(parent.FullName))
                    {
                        parent = parent.Parent;
                    }
                    // Opening the surviving ancestor refreshes the list itself, so this pass stops
                    // here.
                    OpenDirectory(parent);
                    return;
                }

                currentDirectory_Infos.Clear();
                bool enumeratedChildren = false;
                foreach (FileSystemInfo fileSystemInfo in currentDirectory.EnumerateFileSystemInfos())
                {
                    // Hidden and system entries are never listed. Folders are always kept so the
                    // user can browse through them; files must pass the selected filter.
                    if (!HasAttribute(fileSystemInfo, FileAttributes.Hidden) &&
                        !HasAttribute(fileSystemInfo, FileAttributes.System))
                    {
                        if (HasAttribute(fileSystemInfo, FileAttributes.Directory) ||
                            IsExtensionAllowed(fileSystemInfo))
                        {
                            currentDirectory_Infos.Add(fileSystemInfo);
                        }
                    }
                    enumeratedChildren = true;
                }
                if (!enumeratedChildren) // no exception on empty dir
                {
                    // EnumerateFileSystemInfos yielded nothing, so GetFileSystemInfos is called as
                    // well; if it throws, the catch below marks the folder as denied instead of
                    // showing it as empty.
                    currentDirectory.GetFileSystemInfos();
                }
            }
        }
        catch
        {
            accessDenied = true;
        }
        finally
        {
            if (accessDenied)
            {
                // No partial list is left behind after a failure.
                currentDirectory_Infos.Clear();
            }
            if (accessDeniedText.gameObject.activeSelf != accessDenied)
            {
                accessDeniedText.gameObject.SetActive(accessDenied);
            }
            // Every refresh re-sorts by the header's current column and then resets both the
            // selection and the scroll position.
            SortContentDataBy(
                header.CurrentColumnType,
                header.CurrentSortType
            );
            RefreshContentUI(resetSelection: true, resetViewport: true);
        }
    }
    private bool IsExtensionAllowed(FileSystemInfo info)
    {
        // Reads the filter picked in the dropdown, so the dropdown index must be a valid index
        // into extensionFilters.
        string[] extensions = extensionFilters[fileTypesDropdown.value].Extensions;
        //empty array means no extension filter
        if (extensions.Length == 0)
        {
            return true;
        }
        for (int i = 0; i < extensions.Length; ++i)
        {
            // info.Extension keeps the leading dot, for example ".png", and the first listed
            // extension that passes the test lets the file through.
            if (info.Extension.EndsWithFast(extensions[i]))
            {
                return true;
            }
        }
        return false;
    }
    private bool HasAttribute(FileSystemInfo info, FileAttributes attributes)
    {
        // Every bit in the mask must be set. Asking for Hidden|System on an entry that is only
        // Hidden gives false.
        return (info.Attributes & attributes) == attributes;
    }
    private void RefreshContentUI(bool resetSelection = false, bool resetViewport = false)
    {
        // toggle off rebuild
        contentTransform.gameObject.SetActive(false);

        // create setup needed lines
        int i = 0;
        foreach (FileSystemInfo fileSystemInfo in currentDirectory_Infos)
        {
            // Lines are pooled: new lines are only made when the folder has more entries than
            // before, and extra lines are hidden, never destroyed. A new line copies the first
            // one, so it takes the columns' current widths and order.
            if (i >= fileBrowserLines.Count)
            {
                // Copies the first pooled line when there is one, and the template only when no
                // line exists yet.
                FileBrowserLine lineInstance = Instantiate(i > 0 ? fileBrowserLines[0] : lineTemplate, contentTransform, worldPositionStays: false);
                fileBrowserLines.Add(lineInstance);
                SetupLine(lineInstance);
            }
            // Line i shows entry i; an inactive pooled line is activated only when it gets an
            // entry.
            fileBrowserLines[i].SetInfo(fileSystemInfo, icons);
            if(!fileBrowserLines[i].gameObject.activeSelf)
            {
                fileBrowserLines[i].gameObject.SetActive(true);
            }
            ++i;
        }

        // deactivate other lines
        for ( ; i < fileBrowserLines.Count; ++i)
        {
            if(fileBrowserLines[i].gameObject.activeSelf)
            {
                fileBrowserLines[i].gameObject.SetActive(false);
            }
        }
        
        if(resetSelection)
        {
            // Clears the mark on every pooled line, hidden ones included, so a hidden line that is
            // reused later does not come back selected.
            for (i = 0; i < fileBrowserLines.Count; ++i)
            {
                fileBrowserLines[i].IsSelected = false;
            }
            listSelection.Reset();
        }

        // Refresh
        contentTransform.gameObject.SetActive(true);

        if (resetViewport)
        {
            StartCoroutine(ResetViewport());
        }
    }
    /// <summary>
    /// Each slider is first set to the opposite end so that the final value is a real change even
    /// if the slider was already there. One frame later the values are set again, after this
    /// frame's layout changes. Vertical 1 and horizontal 0 put the view at the top-left.
    /// </summary>
    private IEnumerator ResetViewport()
    {
        verticalSlider.value = 0;
        horizontalSlider.value = 1;
        verticalSlider.value = 1;
        horizontalSlider.value = 0;
        yield return null;
        verticalSlider.value = 1;
        horizontalSlider.value = 0;
    }
    private void SortContentDataBy(FileBrowserColumnType columnType, SortType sortType)
    {
        // An empty list needs no sorting.
        if (currentDirectory_Infos.Count == 0)
        {
            return;
        }

        switch (columnType)
        {
            // The image column gives no order, so the entries keep their current order.
            case FileBrowserColumnType.Image:
                break;
            case FileBrowserColumnType.Name:
                currentDirectory_Infos.StableInsertionSort((a, b) => { return CompareByName(a, b, sortType); });
                break;
            case FileBrowserColumnType.CreationDate:
                currentDirectory_Infos.StableInsertionSort((a, b) => { return CompareByDate(a, b, sortType, useCreationDate: true); });
                break;
            case FileBrowserColumnType.ModificationDate:
                currentDirectory_Infos.StableInsertionSort((a, b) => { return CompareByDate(a, b, sortType, useCreationDate: false); });
                break;
            case FileBrowserColumnType.Size:
                currentDirectory_Infos.StableInsertionSort((a, b) => { return CompareBySize(a, b, sortType); });
                break;
            default:
                break;
        }
    }
    private void SortTypeChanged(FileBrowserColumnType columnType, SortType sortType)
    {
        SortContentDataBy(columnType, sortType);
        RefreshContentUI();
    }
    /// <summary>
    /// Applies a width dragged in the header to column index in every pooled line. A line whose
    /// column at that index has a different type is logged and left unchanged.
    /// </summary>
    private void ColumnWidthChanged(int index, float width, FileBrowserColumnType columnType)
    {
        foreach (FileBrowserLine line in fileBrowserLines)
        {
            FileBrowserColumn column = line.Columns[index];
            if (column.ColumnType != columnType)
            {
                Debug.LogError("Column Type Mismatch when resizing columns: "
                    + column.ColumnType.ToString() + " VS " + columnType.ToString());
            }
            else
            {
                column.Width = width;
            }
        }
    }
    /// <summary>
    /// Swaps two columns in every line, both in its Columns list and in the scene order, so the
    /// list index and the drawn position stay the same. This is why the width change above can find
    /// a column by index.
    /// </summary>
    private void ColumnMoved(int from, FileBrowserColumnType fromType, int to, FileBrowserColumnType toType)
    {
        foreach (FileBrowserLine line in fileBrowserLines)
        {
            FileBrowserColumn columnFrom = line.Columns[from];
            FileBrowserColumn columnTo = line.Columns[to];

            if (columnFrom.ColumnType != fromType ||
                columnTo.ColumnType != toType)
            {
                Debug.LogError("Column Type Mismatch when swapping columns!");
            }
            else
            {
                line.Columns[to] = columnFrom;
                line.Columns[from] = columnTo;

                int fromIndex = columnFrom.transform.GetSiblingIndex();
                int toIndex = columnTo.transform.GetSiblingIndex();
                columnFrom.transform.SetSiblingIndex(toIndex);
                columnTo.transform.SetSiblingIndex(fromIndex);
            }
        }
    }
    private void FileSystemWatcherChanged(object sender, FileSystemEventArgs args)
    {
        shouldRefresh = true;
    }
    private void FileSystemWatcherRenamed(object sender, RenamedEventArgs args)
    {
        shouldRefresh = true;
    }
    /// <summary>
    /// On mobile one tap opens a folder, because there is no double tap. On other platforms a click
    /// only selects.
    /// </summary>
    private void OnFileBrowserLineClicked(FileBrowserLine clickedLine)
    {
        if(Application.isMobilePlatform)
        {
            if(clickedLine.DirectoryInfo != null)
            {
                OpenDirectoryInLine(clickedLine);
            }
            else if(clickedLine.FileInfo != null)
            {
                SelectLine(clickedLine);
            }
        }
        else
        {
            SelectLine(clickedLine);
        }
    }
    /// <summary>
    /// A file confirms only if it is already selected. On desktop the first click of a double click
    /// selects it.
    /// </summary>
    private void OnFileBrowserLineDoubleClicked(FileBrowserLine clickedLine)
    {
        if (clickedLine.DirectoryInfo != null)
        {
            OpenDirectoryInLine(clickedLine);
        }
        else if (clickedLine.FileInfo != null && clickedLine.IsSelected)
        {
            OnConfirmButtonClick();
        }
    }
    private void SelectLine(FileBrowserLine lineToSelect)
    {
        // Exactly one line ends up marked, and listSelection is moved to its index so arrow keys
        // continue from there.
        for (int i = 0; i < fileBrowserLines.Count; ++i)
        {
            fileBrowserLines[i].IsSelected = fileBrowserLines[i] == lineToSelect;
            if(fileBrowserLines[i] == lineToSelect)
            {
                listSelection.Set(i);
            }
        }
        // Choosing a file copies its name into the name field; choosing a folder keeps whatever
        // was typed.
        if (lineToSelect.FileInfo != null &&
            fileNameInputField.text != lineToSelect.FileInfo.Name)
        {
            fileNameInputField.text = lineToSelect.FileInfo.Name;
        }
    }
    private void OpenDirectoryInLine(FileBrowserLine line)
    {
        // History grows only when the folder really opened.
        if(line.DirectoryInfo != null &&
           OpenDirectory(line.DirectoryInfo))
        {
            directoryHistory.Add(currentDirectory);
            Refresh_Back_Forward_Buttons();
        }
    }
    /// <summary>
    /// Dropdown option i matches extensionFilters[i]; filter lookups rely on this order.
    /// </summary>
    private List<string> ExtensionFiltersToListString()
    {
        List<string> list = new List<string>(extensionFilters.Count);
        foreach (ExtensionFilter extensionFilter in extensionFilters)
        {
            list.Add(extensionFilter.Name);
        }
        return list;
    }
    private void ScrollToElement(RectTransform objTransform)
    {
        // diff is how far the line sticks out of the viewport: positive when above the top,
        // negative when below the bottom, zero when fully visible.
        Rect relativeRect = objTransform.RectRelativeTo(viewportTransform);
        float diff = 0;
        if (relativeRect.yMax > viewportRect.yMax)
        {
            diff = relativeRect.yMax - viewportRect.yMax;
        }
        else if (relativeRect.yMin < viewportRect.yMin)
        {
            diff = relativeRect.yMin - viewportRect.yMin;
        }

        if (diff != 0)
        {
            float minPos = contentTransform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
            float maxPos = Mathf.Abs(contentTransform.GetChild(contentTransform.childCount - 1).GetComponent<RectTransform>().anchoredPosition.y - minPos);
            float posRange = maxPos - viewportRect.height;
            // Converts pixels to slider units using the distance between the first and last child,
            // minus the viewport height. For example, a first child at y 0, a last child at y -500
            // and a viewport 200 high give a range of 300, so a line sticking out 30 above the top
            // moves the slider by 0.1.
            diff /= posRange;
            // Rounding to five decimals goes through decimal, so float noise from the division is
            // dropped before it reaches the slider.
            diff = (float)Math.Round((decimal)diff, 5);
            verticalSlider.value += diff;
        }
    }
    private string GetDefaultPath()
    {
        return Application.persistentDataPath;
    }
    private int CompareByName(FileSystemInfo a, FileSystemInfo b, SortType sortType)
    {
        bool aIsDir = (a.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        bool bIsDir = (b.Attributes & FileAttributes.Directory) == FileAttributes.Directory;

        // Two entries of the same kind compare by name with a case-sensitive, culture-aware
        // CompareTo, and the result is flipped for descending order. Folders come before files in
        // ascending order and after them in descending order.
        if (aIsDir == bIsDir)
        {
            int names = a.Name.CompareTo(b.Name);
            return (sortType != SortType.Ascending) ? -names : names;
        }
        if (aIsDir && !bIsDir)
        {
            return (sortType != SortType.Ascending) ? 1 : -1;
        }
        if (!aIsDir && bIsDir)
        {
            return (sortType != SortType.Ascending) ? -1 : 1;
        }
        return 0; // this won't run, but still needed for compiler
    }
    private int CompareByDate(FileSystemInfo a, FileSystemInfo b, SortType sortType, bool useCreationDate)
    {
        bool aIsDir = (a.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        bool bIsDir = (b.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        
        if (aIsDir == bIsDir)
        {
            int date = useCreationDate ? a.CreationTime.CompareTo(b.CreationTime) : a.LastWriteTime.CompareTo(b.LastWriteTime);
            // Equal dates fall back to names in ascending order, whichever direction is chosen;
            // folders and files are grouped as in CompareByName.
            if (date == 0) // differentiate by name
            {
                return a.Name.CompareTo(b.Name);
            }
            return (sortType != SortType.Ascending) ? -date : date;
        }
        if (aIsDir && !bIsDir)
        {
            return (sortType != SortType.Ascending) ? 1 : -1;
        }
        if (!aIsDir && bIsDir)
        {
            return (sortType != SortType.Ascending) ? -1 : 1;
        }
        return 0; // this won't run, but still needed for compiler
    }
    private int CompareBySize(FileSystemInfo a, FileSystemInfo b, SortType sortType)
    {
        bool aIsDir = (a.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        bool bIsDir = (b.Attributes & FileAttributes.Directory) == FileAttributes.Directory;

        // Folders have no size, so two folders always compare by name in ascending order.
        if (aIsDir && bIsDir)
        {
            return a.Name.CompareTo(b.Name);
        }
        if (!aIsDir && !bIsDir)
        {
            // Both entries are files here, so the casts to FileInfo hold. For example, 10 bytes
            // against 20 gives -1 in ascending order and 1 in descending order.
            FileInfo fa = (FileInfo)a;
            FileInfo fb = (FileInfo)b;

            if (fa.Length > fb.Length)
            {
                return (sortType != SortType.Ascending) ? -1 : 1;
            }
            if (fa.Length < fb.Length)
            {
                return (sortType != SortType.Ascending) ? 1 : -1;
            }
            // differentiate by name
            int names = a.Name.CompareTo(b.Name);
            return (sortType != SortType.Ascending) ? -names : names;
        }
        if (aIsDir && !bIsDir)
        {
            return (sortType != SortType.Ascending) ? 1 : -1;
        }
        if (!aIsDir && bIsDir)
        {
            return (sortType != SortType.Ascending) ? -1 : 1;
        }
        return 0; // this won't run, but still needed for compiler
    }
}
