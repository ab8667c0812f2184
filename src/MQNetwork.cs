using System;
using System.Collections;
using UnityEngine;

public static class MQNetwork
{
    // Waits for the request or the timeout (real time), then calls back with its result.
    public static IEnumerator WaitForRequestLogin(WWW www, float timeout, Action<NetworkData> callback)
    {
        float start = Time.realtimeSinceStartup;
        while (!www.isDone && Time.realtimeSinceStartup < start + timeout)
            yield return null;
        NetworkData result = new NetworkData();
        if (!www.isDone)
            result.error = "TIMEOUT";
        else
        {
            result.error = string.IsNullOrEmpty(www.error) ? string.Empty : www.error;
            result.data = www.text;
        }
        callback(result);
    }
}
