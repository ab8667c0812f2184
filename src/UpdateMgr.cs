/*
 * Brings the game's resource files under the persistent data folder up to date with a server copy.
 * StartUpdate calls CheckVersion, which posts the game id and reads the server version and base
 * URL. When that version matches the stored one and the last run finished, it goes straight to
 * AllDone; otherwise CheckHash fetches the "Infor.ini" manifest, GetListUpdate parses it and
 * prunes stray files, and CheckTask keeps only entries that are missing or whose MD5 differs.
 * UpdateTask then works through listTask one entry at a time, using currTaskId as the shared
 * cursor, until AllDone saves the version and loads atlases. Failures show a message and call
 * ShowRetry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class UpdateMgr : MonoBehaviour 
{
    /// <summary>
    /// Only the first instance to run Awake is stored here; later instances keep running but are
    /// not reachable through it.
    /// </summary>
    public static UpdateMgr Instance;
    string Url;   
    /// <summary>
    /// Every manifest entry kept for this platform; listTask holds the subset that needs work,
    /// indexed by currTaskId.
    /// </summary>
    List<UpdateItem> listCheck;
    List<UpdateItem> listTask;
    int currTaskId;
    /// <summary>
    /// Set in Awake as the persistent data folder plus "/". Every manifest path is relative to it.
    /// </summary>
    string Path;

    public UITexture texFillBar;
    public UILabel lbStatus;
    public int Timer;
    bool isDownloadDone;
    public int serverVersion;
    public UITexture DemoTexture;
    /// <summary>
    /// Invoked on every failure path without a null check, so StartUpdate must be given a non-null
    /// callback.
    /// </summary>
    public System.Action ShowRetry;
    void Awake()
    {  
        // Loads the stored Version and IsDownloaded before CheckVersion compares them.
        ClientConfig.LoadConfig();        
        if (Instance == null)
        {
            Instance = this;             
        }
        Path = Application.persistentDataPath + "/";      
    }    
    public void StartUpdate(Action _callback)
    {
        ShowRetry = _callback;
        ShowProcess(0);
        ShowStatus("Checking update ...");
        CheckVersion();
    }

    void CheckVersion()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_id", SDKManager.game_id);
        string resourceUrl = "https://games.example/api/get_game_resource";
        WWW www = new WWW(resourceUrl, form);
        StartCoroutine(MQNetwork.WaitForRequestLogin(www, 2, delegate (NetworkData obj)
        {
            // Any non-empty error counts as a failure. If an earlier update completed, the
            // existing files are used and the game goes on offline.
            if (obj.error != string.Empty)
            {
                Debug.Log(obj.error);
                if (ClientConfig.IsDownloaded == 1)
                {
                    AllDone();
                }
                else if (obj.error == "TIMEOUT")
                {
                    ShowStatus("Require internet connection to update resource");
                    ShowRetry();
                }
                else
                {
                    API_WebGame.Instance.PUT_LOG(obj.error, LOG_TYPE.ERROR, string.Empty);
                    ShowStatus("Something goes wrong! Please click retry button.");
                    ShowRetry();
                }
            }
            else
            {
                JSONObject statusObj = new JSONObject(obj.data);
                // Only code "1000" is treated as success. Any other code is logged and handled
                // like a network error.
                string status = statusObj.GetField("code").str;
                if (status == "1000")
                {
                    string updateVersion = statusObj.GetField("data").GetField("name").str;
                    // int.Parse throws if the version name is not a plain integer.
                    serverVersion = int.Parse(updateVersion);

                    Url = statusObj.GetField("data").GetField("path").str;
                    if (Url.Contains("\\"))
                    {
                        Url = Url.Replace("\\", string.Empty) + "/";
                    }
                    // The manifest check is skipped only when both the version matches and the
                    // previous run reached AllDone.
                    if (serverVersion == ClientConfig.Version && ClientConfig.IsDownloaded == 1)
                    {
                        AllDone();
                    }
                    else
                    {
                        CheckHash();
                    }
                }
                else
                {
                    API_WebGame.Instance.PUT_LOG(obj.data, LOG_TYPE.ERROR, string.Empty);
                    Debug.Log("Get Resource Link Error: " + status);
                    if (ClientConfig.IsDownloaded == 1)
                    {
                        AllDone();
                    }
                    else
                    {
                        ShowStatus("Something goes wrong! Please click retry button.");
                        ShowRetry();
                    }
                }
            }
        }));
    }


    void CheckHash()
    {
        WWW checkHash = new WWW(Url + "Infor.ini");
        StartCoroutine(MQNetwork.WaitForRequestLogin(checkHash, 2, delegate (NetworkData obj)
        {
            if (obj.error != string.Empty)
            {
                if (ClientConfig.IsDownloaded == 1)
                {
                    AllDone();
                }
                else if (obj.error == "TIMEOUT")
                {
                    ShowStatus("Require internet connection to update resource");
                    ShowRetry();
                }
                else
                {
                    API_WebGame.Instance.PUT_LOG(obj.error, LOG_TYPE.ERROR, string.Empty);
                    ShowStatus("Something goes wrong! Please click retry button.");
                    ShowRetry();
                }
            }
            else
            {
                // IsDownloaded is cleared here and set back to 1 only in AllDone. An interrupted
                // update is therefore not treated as complete.
                ClientConfig.Version = serverVersion;
                ClientConfig.IsDownloaded = 0;
                listCheck = GetListUpdate(checkHash.text);

                Debug.Log("Task " + listCheck.Count);
                CheckTask();
            }
        }));
    }

    /// <summary>
    /// Each manifest line is "path|hash" or "path|DIR". Lines with any other number of '|' parts
    /// are ignored. The result feeds CheckTask, and the EncryptionData folder is pruned against the
    /// same paths.
    /// </summary>
    List<UpdateItem> GetListUpdate(string Infor)
    {
        List<UpdateItem> listUpdate = new List<UpdateItem>();

        string encryptionFolder = Application.persistentDataPath + "/EncryptionData/";
        // xem xem có file nào là rác thì xóa nếu nó có trong folder này nhưng lại không nằm trong list path 
        List<string> listFilePath = new List<string>();
        List<string> listFolderPath = new List<string>();
        string[] lines = Infor.Split(new char[] { '\n' });
        foreach (string line in lines)
        {
            string[] parts = line.Split(new char[] { '|' });
            if (parts.Length == 2)
            {
                // Drops entries whose path resolves outside Path, such as "../x".
                if (!IsUnderBaseFolder(parts[0]))
                {
                    continue;
                }

                // On Android, iOS bundles are skipped, and on iPhone, Android bundles are skipped.
                // Other platforms keep both.
                if (Application.platform == RuntimePlatform.Android)
                {
                    Debug.Log("Skip IOS");
                    if (parts[0].Contains("AssetBundles/iOS"))
                    {
                        continue;
                    }
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Debug.Log("Skip Android");
                    if (parts[0].Contains("AssetBundles/Android"))
                    {
                        continue;
                    }
                }

                // These relative paths decide which local files survive the pruning below.
                listFilePath.Add(parts[0]);

                UpdateItem item = new UpdateItem();
                item.Path = parts[0];
                if (parts[1] == "DIR")
                {
                    item.Type = UpdateType.DIRECTORY;
                    item.Hash = string.Empty;
                }
                else
                {
                    item.Type = UpdateType.FILE;
                    item.Hash = parts[1];
                }
                listUpdate.Add(item);
            }
        }

        // Breadth-first walk starting at EncryptionData. The root is compared as
        // "EncryptionData/", so unless the manifest lists exactly that string, the whole folder is
        // deleted.
        listFolderPath.Add(encryptionFolder);
        while (listFolderPath.Count > 0)
        {
            string currentPath = listFolderPath[0];
            listFolderPath.RemoveAt(0);
            if (!Directory.Exists(currentPath))
            {
                continue;
            }

            // Exact string match against manifest paths. Subfolders come from GetDirectories
            // without a trailing slash, so they must be listed that way.
            if (listFilePath.IndexOf(currentPath.Replace(Application.persistentDataPath + "/", string.Empty)) < 0)
            {
                DeleteDirectory(currentPath);

            }
            else
            {
                string[] subDirectory = Directory.GetDirectories(currentPath);
                foreach (string directoryPath in subDirectory)
                {
                    listFolderPath.Add(directoryPath);
                }

                string[] subFiles = Directory.GetFiles(currentPath);
                foreach (string filePath in subFiles)
                {
                    if (listFilePath.IndexOf(filePath.Replace(Application.persistentDataPath + "/", string.Empty)) < 0)
                    {
                        File.Delete(filePath);
                    }
                }
            }

        }

        return listUpdate;
    }

    /// <summary>
    /// GetFullPath resolves ".." segments before an ordinal prefix check. Any exception from path
    /// parsing makes the entry count as outside.
    /// </summary>
    private bool IsUnderBaseFolder(string relativePath)
    {
        try
        {
            string baseFull = System.IO.Path.GetFullPath(Path);
            string full = System.IO.Path.GetFullPath(Path + relativePath);
            return full.StartsWith(baseFull, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Children are deleted first, then the folder itself recursively. On IOException or
    /// UnauthorizedAccessException the delete is retried once, and a second failure propagates.
    /// </summary>
    public void DeleteDirectory(string path)
    {
        String[] directories = Directory.GetDirectories(path);
        foreach (string directory in directories)
        {
            DeleteDirectory(directory);
        }
        try
        {
            Directory.Delete(path, true);
        }
        catch (IOException)
        {
            Directory.Delete(path, true);
        }
        catch (UnauthorizedAccessException)
        {
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// A directory becomes a task only if it is missing. A file becomes a task if it is missing or
    /// its hash differs. An empty task list goes straight to AllDone.
    /// </summary>
    void CheckTask()
    {
        listTask = new List<UpdateItem>();
        currTaskId = 0;
        for (int i = 0; i < listCheck.Count; i++)
        {
            if (listCheck[i].Type == UpdateType.DIRECTORY)
            {
                if (!Directory.Exists(Path + listCheck[i].Path))
                {
                    listTask.Add(listCheck[i]);
                }
            }
            else
            {
                if (!File.Exists(Path + listCheck[i].Path))
                {
                    listTask.Add(listCheck[i]);
                }
                else
                {
                    // ComputeHash returns Base64 MD5, so manifest hashes must use the same
                    // encoding to match.
                    string hash = ComputeHash(Path + listCheck[i].Path);
                    if (hash != listCheck[i].Hash)
                    {
                        listTask.Add(listCheck[i]);
                    }
                }
            }
        }

        if (listTask.Count >= 1)
        {
            UpdateTask();
        }
        else
        {
            AllDone();
        }
    }

    /// <summary>
    /// Downloads one file. Bodies are Base64-decoded to bytes, except URLs containing "data.json",
    /// which are written as text. On error the chain stops and waits for a retry.
    /// </summary>
    IEnumerator DownloadFileWWW(string url, string path)
    {
        WWW _www = new WWW(url);
        yield return _www;
        if (_www.error != null)
        {
            Debug.Log(_www.error);
            ShowStatus("Require internet connection to update resource");
            ShowRetry();
        }
        else
        {
            if (!url.Contains("data.json"))
            {
                byte[] bytes = System.Convert.FromBase64String(_www.text);
                File.WriteAllBytes(path, bytes);
            }
            else
            {
                File.WriteAllText(path, _www.text);
            }

            // Moves to the next task, or finishes if this was the last one.
            if (currTaskId < listTask.Count - 1)
            {
                currTaskId++;
                UpdateTask();
            }
            else
            {
                AllDone();
            }
        }
        _www.Dispose();
    }

    /// <summary>
    /// Directory tasks are created synchronously and recurse straight into the next task. File
    /// tasks delete any old copy, update the progress bar and hand off to the coroutine, which
    /// continues the chain.
    /// </summary>
    void UpdateTask()
    {
        if (listTask[currTaskId].Type == UpdateType.DIRECTORY)
        {
            Directory.CreateDirectory(Path + listTask[currTaskId].Path);
            if (currTaskId < listTask.Count - 1)
            {
                currTaskId++;
                UpdateTask();
            }
            else
            {
                AllDone();
            }
        }
        else
        {
            if (File.Exists(Path + listTask[currTaskId].Path))
            {
                File.Delete(Path + listTask[currTaskId].Path);
            }

            // Progress counts tasks done before this one, e.g. task 3 of 8 gives 3*100/8 = 37.5,
            // truncated to 37.
            int proc = (int)((float)currTaskId * 100 / listTask.Count);
            ShowProcess(proc);
            StartCoroutine(DownloadFileWWW(Url + listTask[currTaskId].Path, Path + listTask[currTaskId].Path));
        }
    }


    public void ShowStatus(string str)
    {
        lbStatus.text = str;
    }

    /// <summary>
    /// Values up to 100 map to a fill of 0 to 1. Anything larger sets fillAmount to 10.
    /// </summary>
    public void ShowProcess(int proc)
    {
        if (proc <= 100)
        {
            texFillBar.fillAmount = (float)proc / 100;
        }
        else
        {
            texFillBar.fillAmount = 10;
        }
    }

    /// <summary>
    /// Returns an empty string when the file does not exist, so a missing file never matches a
    /// manifest hash.
    /// </summary>
    static string ComputeHash(string filePath)
    {
        string result = string.Empty;
        using (MD5 md5 = MD5.Create())
        {
            if (File.Exists(filePath))
            {
                byte[] bytes = File.ReadAllBytes(filePath);
                byte[] hash = md5.ComputeHash(bytes);
                result = System.Convert.ToBase64String(hash);
            }
            else
            {
                return string.Empty;
            }
        }
        return result;
    }

    /// <summary>
    /// Saves the server version and the completed flag. The bar is shown full and then reset to 0
    /// before atlases load.
    /// </summary>
    void AllDone()
    {          
        ClientConfig.Version = serverVersion;
        ClientConfig.IsDownloaded = 1;
        ClientConfig.WriteClientConfig();
        Debug.Log("Update Done!");
        ShowProcess(100);
        ShowStatus("All Done!");
        ShowProcess(0);
        AtlasMgr.Instance.LoadAtlas();
    }
}


/// <summary>
/// One manifest entry. Path is relative to the persistent data folder, and Hash is empty for
/// directories.
/// </summary>
public class UpdateItem
{
    public string Path;
    public UpdateType Type;
    public string Hash;
}
