/*
 * Stores two integers, the resource version and a downloaded flag, as the two lines of a text file
 * under persistentDataPath. LoadConfig resets both to 0 before reading them, and WriteClientConfig
 * writes them back in the same order.
 */
using System.IO;
using UnityEngine;

// The downloaded resource version, kept in its own file so that it outlives PlayerPrefs.DeleteAll.
public static class ClientConfig
{
    public static int Version;
    public static int IsDownloaded;

    static string FilePath { get { return Application.persistentDataPath + "/ClientConfig.txt"; } }

    public static void LoadConfig()
    {
        Version = 0;
        IsDownloaded = 0;
        if (!File.Exists(FilePath))
            return;
        string[] lines = File.ReadAllLines(FilePath);
        // A file with fewer than two lines keeps both values at 0, and TryParse also leaves 0 for
        // a line that doesn't parse.
        if (lines.Length >= 2)
        {
            int.TryParse(lines[0], out Version);
            int.TryParse(lines[1], out IsDownloaded);
        }
    }

    public static void WriteClientConfig()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, new string[] { Version.ToString(), IsDownloaded.ToString() });
    }
}
