/*
 * Holds settings, saved progress and per-run values as static properties, so any script can read
 * them without a reference to this component. Awake loads them from PlayerPrefs, or writes
 * defaults there on a first launch. ResetData clears only the per-run fields and leaves coins,
 * ammo and records alone. The isTest and isReset inspector flags can seed or wipe the saved data
 * before loading.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using Stores;
using System.Collections.Generic;

public class GameState : MonoBehaviour
{
    public bool isTest, isReset;
    public const int maxEnegy = 10;
    /// <summary>
    /// 86400 is the number of seconds in 24 hours.
    /// </summary>
    public const double timer24h = 86400;
    public const int revivalCoin = 25;

    public static bool IsRelease { get; set; } = false;
    public static string currSceen { get; set; }
    public static float volumeBGM { get; set; }
    public static float volumeSFX { get; set; }
    public static int control { get; set; }
    public static SystemLanguage Language { get; set; }
    public static int coin { get; set; }
    public static int highestScore { get; set; }
    public static int highestWave { get; set; }
    public static bool isUsingSkill { get; set; }
    public static int currTank { get; set; }
    public static int currAmmoRay3 { get; set; }
    public static int currAmmoArtillery { get; set; }
    public static int currAmmoRocket { get; set; }
    public static int[] ListActivePlayer { get; set; }
    public static int currPos { get; set; }
    public static int currEnegy { get; set; }
    public static float currEnemySpeed { get; set; }
    public static float currBossSpeed { get; set; }
    public static bool isPauseGame { get; set; }
    public static int currWave { get; set; }
    public static int maxEnemy { get; set; }
    public static int currBoss { get; set; }
    public static List<ModelTank> ListModelTank;
    public static double lastSpinTimestamp { get; set; }
    public static int totalKill { get; set; }
    public static int maxWave { get; set; }

    void Awake()
    {
        // isTest writes preset saved values first. isReset runs after it, so with both set the
        // wipe wins and the launch counts as a first run.
        if (isTest)
        {
            PlayerPrefs.SetInt("isActivePlayer_0", 1);
            PlayerPrefs.SetInt("isActivePlayer_1", 0);
            PlayerPrefs.SetInt("isActivePlayer_2", 0);
            PlayerPrefs.SetInt("isActivePlayer_3", 0);
            PlayerPrefs.SetInt("currTank", 0);
            PlayerPrefs.SetInt("currAmmoRay3", 100);
            PlayerPrefs.SetInt("currAmmoArtillery", 100);
            PlayerPrefs.SetInt("currAmmoRocket", 100);
            PlayerPrefs.SetInt("coin", 10000);
            PlayerPrefs.SetInt("lastSpinTimestamp", 0);
        }
        if (isReset)
        {
            PlayerPrefs.DeleteAll();
        }

        SystemLanguage _savedLanguage = (SystemLanguage)PlayerPrefs.GetInt("Language");
        // A missing Language key reads back as 0, which matches none of the three accepted
        // languages, so a new or wiped save takes this branch and is filled with defaults.
        if (_savedLanguage != SystemLanguage.English && _savedLanguage != SystemLanguage.Japanese && _savedLanguage != SystemLanguage.Vietnamese)
        {
            Debug.Log("First times");

            volumeBGM = 1;
            volumeSFX = 1;
            currTank = 0;
            currAmmoRay3 = 0;
            currAmmoArtillery = 0;
            currAmmoRocket = 0;
            coin = 0;
            highestScore = 0;
            highestWave = 0;

            // A new player gets English, which also makes the next launch count as returning.
            Language = SystemLanguage.English;
            PlayerPrefs.SetInt("Language", (int)Language);
            PlayerPrefs.SetInt("control", 0);
            PlayerPrefs.SetFloat("volumeBGM", volumeBGM);
            PlayerPrefs.SetFloat("volumeSFX", volumeSFX);

            PlayerPrefs.SetInt("isActivePlayer_0", 1);
            PlayerPrefs.SetInt("isActivePlayer_1", 0);
            PlayerPrefs.SetInt("isActivePlayer_2", 0);
            PlayerPrefs.SetInt("isActivePlayer_3", 0);

            PlayerPrefs.SetFloat("currTank", currTank);
            PlayerPrefs.SetInt("currAmmoRay3", 0);
            PlayerPrefs.SetInt("currAmmoArtillery", 0);
            PlayerPrefs.SetInt("currAmmoRocket", 0);
            PlayerPrefs.SetInt("coin", 0);
            PlayerPrefs.SetInt("highestScore", highestScore);
            PlayerPrefs.SetInt("highestWave", highestWave);
            PlayerPrefs.Save();
        }
        else
        {
            Language = (SystemLanguage)PlayerPrefs.GetInt("Language");
            control = PlayerPrefs.GetInt("control");
            volumeBGM = PlayerPrefs.GetFloat("volumeBGM");
            volumeSFX = PlayerPrefs.GetFloat("volumeSFX");
            currTank = PlayerPrefs.GetInt("currTank");
            currAmmoRay3 = PlayerPrefs.GetInt("currAmmoRay3");
            currAmmoArtillery = PlayerPrefs.GetInt("currAmmoArtillery");
            currAmmoRocket = PlayerPrefs.GetInt("currAmmoRocket");
            coin = PlayerPrefs.GetInt("coin");
            highestScore = PlayerPrefs.GetInt("highestScore");
            highestWave = PlayerPrefs.GetInt("highestWave");
        }
        // These keys are read on both paths, and a key that was never written comes back as 0.
        lastSpinTimestamp = PlayerPrefs.GetInt("lastSpinTimestamp");

        totalKill = PlayerPrefs.GetInt("totalKill");
        maxWave = PlayerPrefs.GetInt("maxWave");

        // There is one flag per player tank slot, read from isActivePlayer_0 to isActivePlayer_3.
        // A first run sets only slot 0 to 1.
        ListActivePlayer = new int[4];
        for (int i = 0; i < 4; i++)
        {
            ListActivePlayer[i] = PlayerPrefs.GetInt("isActivePlayer_" + i);
        }
    }
    void Start()
    {
        // Start runs after Awake, so this tracking log is sent once the saved values are loaded.
        API_WebGame.Instance.PUT_LOG("OPEN APP", LOG_TYPE.TRACKING, string.Empty);
    }

    /// <summary>
    /// GameManager calls this at scene start and before each play or replay. It restarts the wave
    /// count at 0 and the boss cycle at the first boss. It also clears isPauseGame, so a caller
    /// that needs the game paused must set the flag again afterwards.
    /// </summary>
    public static void ResetData()
    {
        currPos = 2;
        currEnegy = 0;
        isUsingSkill = false;
        isPauseGame = false;
        currWave = 0;
        maxEnemy = 0;
        currEnemySpeed = 10;
        currBoss = 0;
    }
    int ScreenShotNum = 0;
    void Update()
    {
        // GetKey is true on every frame the key is held, so holding Space writes one numbered PNG
        // per frame. The counter starts at 0 for each instance.
        if (Input.GetKey(KeyCode.Space))
        {
            Application.CaptureScreenshot("ScreenShot_" + ScreenShotNum + ".png");
            ScreenShotNum++;
        }
    }
}
