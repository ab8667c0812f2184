/*
 * Sends log lines to a game server in the background. Instance makes one API_WebGame object on
 * first use and keeps it across scene loads. PUT_LOG puts the game id, the log type, the content
 * and the extra text into a form. It then starts Post as a coroutine on that object, and Post only
 * logs an error once the request ends.
 */
using System.Collections;
using UnityEngine;

public class API_WebGame : MonoBehaviour
{
    const string API_URL = "https://games.example/api/";
    static API_WebGame _instance;

    // Created on first use and kept across scenes.
    public static API_WebGame Instance
    {
        get
        {
            // Unity's null check is also true once the object has been destroyed, so a destroyed
            // instance is replaced by a new one.
            if (_instance == null)
            {
                GameObject go = new GameObject("API_WebGame");
                _instance = go.AddComponent<API_WebGame>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    // Sends a log line to the game server without waiting for its answer.
    public void PUT_LOG(string content, LOG_TYPE type, string extra)
    {
        WWWForm form = new WWWForm();
        form.AddField("game_id", SDKManager.game_id);
        form.AddField("type", type.ToString());
        form.AddField("content", content);
        form.AddField("extra", extra);
        // The request runs as a coroutine on this object, and DontDestroyOnLoad keeps it running
        // through scene changes.
        StartCoroutine(Post(API_URL + API_NAME.put_log, form));
    }

    IEnumerator Post(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error != null)
            Debug.Log("PUT_LOG: " + www.error);
    }
}
