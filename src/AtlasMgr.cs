/*
 * Reads every file under the persistent EncryptionData folder, subfolders included, into memory
 * keyed by full path. It then starts LoadNextScene on LoadingHandler to hand control back to the
 * loading scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AtlasMgr : MonoBehaviour
{
    public static AtlasMgr Instance;

    // The files the update downloaded, by path, as they are.
    Dictionary<string, byte[]> ListData = new Dictionary<string, byte[]>();

    void Awake()
    {
        Instance = this;
    }

    public void LoadAtlas()
    {
        // Clearing first means a second call rebuilds from disk.
        ListData.Clear();
        string folder = Application.persistentDataPath + "/EncryptionData";
        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                ListData[file] = File.ReadAllBytes(file);
        }
        Debug.Log("AtlasMgr loaded " + ListData.Count + " files");
        // This runs even when the folder is missing, so loading always goes on.
        LoadingHandler.Instance.StartCoroutine("LoadNextScene");
    }
}
