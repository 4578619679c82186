using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using System.Security;

/// <summary>
/// Stores named saves either as UTF-8 files under the persistent data path or as PlayerPrefs
/// strings tracked by a registry key.
/// </summary>
public class SaveStore : SwissArmyKnife.Singleton<SaveStore>
{
    public SaveStore()
	{

	}

    /// <summary>
    /// Downloads text from a URL and passes it to m_TextFileEvent if any listeners are assigned.
    /// </summary>
    IEnumerator LoadExternalText(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        string savedData = www.text;

        if (m_TextFileEvent != null) m_TextFileEvent.Invoke(savedData);
    }

    /// <summary>
    /// Downloads an image into a new texture and passes it to m_ImageFileEvent if any listeners are
    /// assigned.
    /// </summary>
    IEnumerator LoadExternalTexture(string url)
    {
        WWW www = new WWW(url); yield return www; Texture2D texture = new Texture2D(1, 1); www.LoadImageIntoTexture(texture);

        if (m_ImageFileEvent != null) m_ImageFileEvent.Invoke(texture);
    }

    public enum Backend
    {
        PlayerPrefs,
        Files
    }

    [Serializable]
    public class TextFileEvent : UnityEvent<string> { }
    [Serializable]
    public class ImageFileEvent : UnityEvent<Texture2D> { }
    public TextFileEvent m_TextFileEvent;
    public ImageFileEvent m_ImageFileEvent;

    public enum FolderOnWindows
    {
        MyDocuments,
        MyGames
    }

    [SerializeField]
    [Header("Storage")]
    Backend _backend; // The chosen backend (PlayerPrefs, Files)
    [SerializeField]
    FolderOnWindows _folderOnWindows = FolderOnWindows.MyGames;  // The personal folder where the content of the game is saved on Windows
    [SerializeField]
    private string _folderName = "FolderName", // The local name for this specific game.
                    _filePrefix = "ProjectName_",   // Files will be saved as prefix + name + extension
                    _extension = ".save";           // Extension of saved files.

    /// <summary>
    /// Null until the first read of SavesNames or RefreshSavesNames; after that the same list
    /// instance is reused.
    /// </summary>
    private List<string> _savesNames;   // Cached list of the names of the different saves
    private string _saveFolder;     // Concrete path to the save folder

    // Returns the list of the name of the different (current) user saves
    public List<string> SavesNames { get { return _savesNames != null ? _savesNames : RefreshSavesNames(); } }

    /// <summary>
    /// The save folder path is only set here, so file operations called before Awake would combine
    /// with a null folder.
    /// </summary>
    public override void AwakeSingleton()
    {
        base.AwakeSingleton();
        // Folder name: <persistentdatapath>/foldername
        _saveFolder = Path.Combine(Application.persistentDataPath, _folderName);
    }

    // Refresh the cached list of available save names
    public List<string> RefreshSavesNames()
    {
        // Clears in place rather than replacing, so callers holding the list returned by
        // SavesNames see the refreshed contents.
        if (_savesNames == null)
            _savesNames = new List<string>();
        else
            _savesNames.Clear();

        // Backend for Files
        if (_backend == Backend.Files)
        {
            // Creates the folder if it is missing, so listing never fails on a first run.
            DirectoryInfo saveFolder = PrepareSaveFolder();
            foreach (FileInfo fi in saveFolder.GetFiles())
            {
                // The Extension check is case-sensitive and both prefix and extension must match,
                // so other files in the folder are ignored.
                if (fi.Extension == _extension && (fi.Name.StartsWith(_filePrefix)))
                {
                    int indexStart = _filePrefix.Length;
                    // Strips prefix and extension: "ProjectName_city1.save" gives 12 + "city1" + 5
                    // characters, so "city1".
                    _savesNames.Add(fi.Name.Substring(indexStart, fi.Name.Length - (indexStart + _extension.Length)));
                }
            }
        }
        // Backend for PlayerPrefs
        else if (_backend == Backend.PlayerPrefs)
        {
            // We try to emulate the syntax of the file storage by working on the directory/files metaphor
            // 1) We assume a concept of "directory", which is the registry of existing save names, and
            // 2) We connect those save names with the corresponding player prefs storing them (including the prefix)

            // We actually get all the different save names from a specific and unique regitry stored in the player prefs
            string allSaves = PlayerPrefs.GetString("#" + _filePrefix + "Registry");
            // Drops a leading separator so the first split entry is not empty.
            if (allSaves.StartsWith(";")) allSaves = allSaves.Substring(1);

            foreach (string savename in allSaves.Split(';'))
            {
                // Blank and whitespace-only entries are skipped, so ";;a; ;b" gives only "a" and
                // "b".
                if (!string.IsNullOrEmpty(savename) && !string.IsNullOrEmpty(savename.Trim()))
                    _savesNames.Add(savename);
            }
        }
        return _savesNames;
    }

    /// <summary>
    /// Returns null if a file cannot be read, and an empty string for a missing PlayerPrefs key;
    /// both cases log an error.
    /// </summary>
    public string Load(string fileName)
    {
        string fileContent = null;
        if (_backend == Backend.Files)
        {
            // Builds the same prefix + name + extension path that CreateOrOverride writes.
            fileName = Path.Combine(_saveFolder, _filePrefix + fileName + _extension);

            try
            {
                using (TextReader tr = new StreamReader(fileName, Encoding.UTF8))
                    fileContent = tr.ReadToEnd();
            }
            catch (Exception e)
            {
                Debug.LogError("SaveStore: Error reading " + fileName + ", " + e.Message);
            }
        }
        else if (_backend == Backend.PlayerPrefs)
        {
            fileName = _filePrefix + fileName;

            fileContent = PlayerPrefs.GetString(fileName);
        }

        if (string.IsNullOrEmpty(fileContent))
            Debug.LogError("SaveStore: file \"" + fileName + "\" is empty");

        return fileContent;
    }

    /// <summary>
    /// Returns true only if the write succeeded; with the Files backend, write errors are logged
    /// and give false.
    /// </summary>
    public bool CreateOrOverride(string name, string content)
    {
        if (_backend == Backend.Files)
        {
            string fileName = _filePrefix + name + _extension;
            string path = Path.Combine(_saveFolder, fileName);
            try
            {
                PrepareSaveFolder();

                // FileMode.Create truncates an existing save, so a shorter save leaves no trailing
                // bytes from the older one.
                using (StreamWriter writer = new StreamWriter(File.Open(path, FileMode.Create), Encoding.UTF8))
                {
                    writer.Write(content);
                    writer.Close();
                }
                Flush();

                // Refreshes the names so that a newly created file shows up in SavesNames right
                // away.
                RefreshSavesNames();
                LogSaveCreation(path, content);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("SaveStore: Error writing " + fileName + ", " + e.Message);
            }
        }
        else if (_backend == Backend.PlayerPrefs)
        {
            // This is the cached list itself, so the Add below also changes SavesNames before the
            // registry is written.
            List<string> allSaveNames = this.SavesNames;

            // We'll add the new save in the pseudo directory (its name at least)
            if (!allSaveNames.Contains(name)) allSaveNames.Add(name);

            // Update the registry of save names
            PlayerPrefs.SetString("#" + _filePrefix + "Registry", string.Join(";", allSaveNames.ToArray()));

            // Create the new entry (with a specific prefix)
            PlayerPrefs.SetString(_filePrefix + name, content);
            // Writes the registry and the content to disk together, so the name list and the data
            // stay in step.
            PlayerPrefs.Save();

            RefreshSavesNames();
            LogSaveCreation(name, content);
            return true;
        }

        return false;
    }

    private void LogSaveCreation(string name, string content)
    {
        Debug.Log("SaveStore in " + _backend + ": new save created \"" + name + "\" (" + content.Length + " octets)");
    }

    /// <summary>
    /// File.Delete does not throw for a missing file, so removing an unknown name still returns
    /// true.
    /// </summary>
    public bool Remove(string name)
    {
        if (_backend == Backend.Files)
        {
            string fileName = _filePrefix + name + _extension;
            string path = Path.Combine(_saveFolder, fileName);
            try
            {
                File.Delete(path);
                Flush();
                RefreshSavesNames();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("SaveStore: Error removing " + fileName + ", " + e.Message);
            }
        }
        else if (_backend == Backend.PlayerPrefs)
        {
            // This is the cached list, which is changed in place before the registry string is
            // rebuilt.
            List<string> allSaveNames = this.SavesNames;

            // We remove the entry in the pseudo directory (list)
            if (allSaveNames.Contains(name)) allSaveNames.Remove(name);

            // Update the registry of save names
            PlayerPrefs.SetString("#" + _filePrefix + "Registry", string.Join(";", allSaveNames.ToArray()));

            // Remove the entry for this save
            PlayerPrefs.DeleteKey(_filePrefix + name);
            PlayerPrefs.Save();

            RefreshSavesNames();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends the extension and hands off to ExportText, which writes the file under the persistent
    /// data path; the result is always true.
    /// </summary>
    public bool ExportFile(string name, string content)
    {
        string sanitizedName = name + _extension;
        using (StringWriter sw = new StringWriter()) // Just to force a sanitized and constrained name here
        {
            ExportText(content, sanitizedName, this.gameObject.name);
            return true;
        }
    }


    // Return the concrete path to the save folder, create it if it doesn't already exist
    private DirectoryInfo PrepareSaveFolder()
    {
        // CreateDirectory returns the existing directory when it is already present, so this is
        // safe to call again.
        return Directory.CreateDirectory(_saveFolder);
    }

    ///// FILESYSTEM ABSTRACTION LAYER /////

    static private void Flush() { /* Nothing yet */ }

    static public void ExportText(string content, string fileName, string gameObject) { File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), content); }
    static public void ExportImage(string content, string fileName, string gameObject) { }
    static public void ImportText() { }
    static public void ImportImage() { }

    ///// FILESYSTEM ABSTRACTION LAYER /////

    void OnFileSelected(string url)
    {
        StartCoroutine(LoadExternalText(url));
    }
    void OnImageSelected(string url)
    {
        StartCoroutine(LoadExternalTexture(url));
    }
}
