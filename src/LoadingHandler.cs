using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingHandler : MonoBehaviour
{
    public static LoadingHandler Instance;

    #region public
    /// <summary>
    /// Status label
    /// </summary>
    public UILabel lbl_Status;
    /// <summary>
    /// Reconnect button
    /// </summary>
    public GameObject btn_Retry;
    #endregion

    /// <summary>
    /// Khởi tạo 
    /// </summary>
    private void Awake()
    {
        // The first instance stays as Instance; later copies do not replace it.
        if (Instance == null) Instance = this;
    }

    void Start()
    {
        // The first update attempt starts automatically, the same way a retry tap does.
        RetryOnClick();
    }


    /// <summary>
    /// Event bắt đầu load từ server
    /// </summary>
    public void RetryOnClick()
    {
        //hide btn Retry cho đến khi callback
        btn_Retry.SetActive(false);

        // Retry stays hidden until UpdateMgr calls ShowRetry back.
        UpdateMgr.Instance.StartUpdate(ShowRetry);
    }
    /// <summary>
    /// Active btn Retry
    /// </summary>
    void ShowRetry()
    {
        btn_Retry.SetActive(true);
    }

    void Update() {}

    public void ShowStatus(string data)
    {
        lbl_Status.text = data;
    }

    public void ShowLoadingPercent(int percent)
    {
    }

    IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(0.5f);
        // Loads build index 1 after a half-second wait in scaled time.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
