/*
 * Checks the loading stage end to end by steering the game through Do commands, Live component
 * lookups and launches, then asserting on live components, PlayerPrefs and files under Data. Each
 * test arranges its inputs first (server files, PlayerPrefs, backdated timestamps) and launches
 * only afterwards, so moving an arrangement below a launch changes what is checked. The Old
 * timestamp is how the tests tell a kept file from a rewritten one. LaunchWith is the one path
 * that patches GameState between building scene 1 and the scene running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProGrids;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LoadingTests : GameTest
{
    /// <summary>
    /// Stamped onto downloaded files before a relaunch; a file that still carries this time
    /// afterwards was not rewritten by the update.
    /// </summary>
    static readonly DateTime Old = new DateTime(2000, 1, 1);

    /// <summary>
    /// Resolves a path inside the client's Data folder, where downloads, ClientConfig.txt and
    /// screenshots are looked for.
    /// </summary>
    string Local(string path) => Path.Combine(Data, path);

    // Quits and launches again with GameState's inspector flags set in scene 1 before it wakes.
    void LaunchWith(bool isTest, bool isReset)
    {
        Do("quit");
        Game.Setup();
        // Scene1 is non-public and static, so reflection is the only way to reach it; if it is
        // renamed, GetMethod returns null and the Invoke inside the scene callback throws.
        var scene1 = typeof(Scenes).GetMethod("Scene1", BindingFlags.NonPublic | BindingFlags.Static);
        Host.RegisterScene(1, () =>
        {
            // Static method, so the target is null; the scene has to be built first so the
            // GameState below exists to be found.
            scene1.Invoke(null, null);
            var state = Object.FindObjectOfType<GameState>();
            state.isTest = isTest;
            state.isReset = isReset;
        });
        Game.Start();
        // Gives loading time to finish before callers assert on the result.
        Do("wait 3");
    }

    [Fact] // The first launch downloads the resources over https and opens Home, the next downloads nothing; the server down or failing before and after.
    public void ResourceUpdate()
    {
        // With no server the download fails, so loading stops at the status text and Retry and
        // Home is never opened.
        StopServer();
        Launch();
        Assert.Equal("Something goes wrong! Please click retry button.", Live<UpdateMgr>().lbStatus.text);
        Assert.True(Live<LoadingHandler>().btn_Retry.activeSelf);
        Assert.Null(Live<HomeHandler>());
        StartServer();
        // no resource published: the server's error code in place of 1000 shows the same status and Retry
        string version = Path.Combine(ServerData, "version.txt");
        File.Move(version, version + ".off");
        Launch();
        Assert.Equal("Something goes wrong! Please click retry button.", Live<UpdateMgr>().lbStatus.text);
        Assert.True(Live<LoadingHandler>().btn_Retry.activeSelf);
        File.Move(version + ".off", version);
        Launch();
        Assert.NotNull(Live<HomeHandler>());
        // Index 1 is Home.txt, the file compared byte for byte with the server copy on the next
        // line.
        string[] files = { Local("data.json"), Local("EncryptionData/Home.txt"), Local("EncryptionData/Play.txt") };
        Assert.Equal(File.ReadAllText(Path.Combine(ServerData, "resource/EncryptionData/Home.txt")), File.ReadAllText(files[1]));
        // ClientConfig.txt is written after a successful download; UpdateFetchesOnlyWhatChanged
        // shows that its first line follows version.txt.
        Assert.Equal(new[] { "1", "1" }, File.ReadAllLines(Local("ClientConfig.txt")));
        // Backdating all three files lets the next assert prove that an unchanged version
        // downloads nothing.
        foreach (var f in files) File.SetLastWriteTime(f, Old);
        Relaunch();
        Assert.NotNull(Live<HomeHandler>());
        Assert.All(files, f => Assert.Equal(Old, File.GetLastWriteTime(f)));
        // Once resources are cached, a down server still lets Home open, as does the missing
        // version.txt further on.
        StopServer();
        Relaunch();
        Assert.NotNull(Live<HomeHandler>());
        StartServer();
        File.Delete(version);
        Relaunch();
        Assert.NotNull(Live<HomeHandler>());
    }

    [Fact] // Retry hides itself and tries the update again.
    public void RetryTriesAgain()
    {
        StopServer();
        Launch();
        // Starting the server only after launch makes the first attempt fail and leaves the retry
        // as the attempt that succeeds.
        StartServer();
        Assert.True(Live<LoadingHandler>().btn_Retry.activeSelf);
        Do("click LoadingHandler.RetryOnClick");
        // Checked straight after the click, before any wait, so the button is hidden at click time
        // and not when loading ends.
        Assert.False(Live<LoadingHandler>().btn_Retry.activeSelf);
        Do("wait 1");
        Assert.NotNull(Live<HomeHandler>());
    }

    [Fact] // The loading bar fills a step at a time and wraps back to the first step.
    public void LoadingBarFillsAndWraps()
    {
        StopServer();
        Launch(0.02f);
        var bar = Live<LoadingAnimation>().texture;
        var fills = new List<float>();
        // Seventy samples 0.02 s apart cover 1.4 s; a value is added only when it differs from the
        // last one, so the list keeps each distinct step once.
        for (int i = 0; i < 70; i++)
        {
            Do("wait 0.02");
            if (fills.Count == 0 || fills[fills.Count - 1] != bar.fillAmount) fills.Add(bar.fillAmount);
        }
        // Rounding to three places drops float noise such as 0.30000001; StartsWith ignores any
        // steps after the first wrap to 0.1.
        Assert.StartsWith("0.1 0.2 0.3 0.4 0.5 0.6 0.7 0.8 0.9 1 0.1 0.2", string.Join(" ", fills.ConvertAll(f => Math.Round(f, 3))));
    }

    [Fact] // The first launch writes the defaults, a later one reads them back; isTest and isReset as the inspector says.
    public void PlayerStateIsKept()
    {
        // Data starts empty here, so this launch takes the first-run path and writes the defaults.
        Launch();
        Assert.True(Logged("First times"));
        Assert.Contains("coin 0, ammo ray3 0 artillery 0 rocket 0, tank 0, unlocked [1,0,0,0]", Do("show"));
        PlayerPrefs.SetInt("coin", 321);
        PlayerPrefs.SetInt("currAmmoRocket", 4);
        // Tank 2 plus isActivePlayer_2 set to 1 turns the third unlock slot on, giving [1,0,1,0]
        // after the relaunch.
        PlayerPrefs.SetInt("currTank", 2);
        PlayerPrefs.SetInt("isActivePlayer_2", 1);
        PlayerPrefs.SetInt("highestWave", 7);
        PlayerPrefs.SetInt("control", 1);
        PlayerPrefs.SetFloat("volumeSFX", 0);
        Relaunch();
        Assert.False(Logged("First times"));
        string show = Do("show");
        Assert.Contains("coin 321, ammo ray3 0 artillery 0 rocket 4, tank 2, unlocked [1,0,1,0]", show);
        Assert.Contains("highest score 0 wave 7", show);
        Assert.Contains("language English, music 1, sound 0, control 1", show);
        // isTest overrides the stored 321 coins with 10000 and gives 100 of each ammo.
        LaunchWith(isTest: true, isReset: false);
        Assert.Contains("coin 10000, ammo ray3 100 artillery 100 rocket 100, tank 0, unlocked [1,0,0,0]", Do("show"));
        // isReset brings back the first-run log and the zeroed defaults despite the saved values.
        LaunchWith(isTest: false, isReset: true);
        Assert.True(Logged("First times"));
        Assert.Contains("coin 0, ammo ray3 0 artillery 0 rocket 0, tank 0, unlocked [1,0,0,0]", Do("show"));
    }

    [Fact] // Space saves a numbered screenshot.
    public void SpaceTakesScreenshots()
    {
        Launch();
        // Two presses with a wait between them give two numbered files, 0 and 1.
        Do("key space", "wait 0.1", "key space");
        Assert.True(File.Exists(Local("ScreenShot_0.png")) && File.Exists(Local("ScreenShot_1.png")));
    }

    [Fact] // DontDestroy, AutoRotation, AnimationController, DespawnAfterSeconds, ProGrids and BoderController in the scenes.
    public void PartsWorkInTheScenes()
    {
        Game.Setup();
        Game.Start();
        var kept = new GameObject("Kept");
        kept.AddComponent<DontDestroy>();
        var lost = new GameObject("Lost");
        Do("wait 3");
        // Uses Unity's overloaded bool test, which is false for a destroyed object: after the
        // scene load only the DontDestroy object survives.
        Assert.True(kept && !lost);

        var spin = kept.AddComponent<AutoRotation>();
        spin.type = AutoRotation.TYPE.Y;
        spin.rSpeed = 3;
        Do("wait 0.2");
        // Expects exactly 30 degrees about Y after 0.2 s, to two decimal places.
        Assert.Equal(30, kept.transform.eulerAngles.y, 2);
        spin.enabled = false;

        var tank = Live<EnemyController>();
        var gun = tank.GetComponentInChildren<Animation>();
        var idle = new GameObject("Idle").AddComponent<Animation>();
        idle.clip = new AnimationClip("Idle");
        idle.transform.SetParent(tank.transform, false);
        gun.Stop();
        tank.Ani_Controller.Init();
        tank.Ani_Controller.Shot();
        // With the gun animation stopped first, Shot plays the gun's clip and leaves the added
        // Idle child alone.
        Assert.True(gun.isPlaying && !idle.isPlaying);
        tank.Ani_Controller.Stop();
        Assert.False(gun.isPlaying);
        // Stop and Shot before Start: the list is built on demand
        var early = new GameObject("Early").AddComponent<AnimationController>();
        // Stop runs before this controller has any child; Shot after Idle is reparented still
        // plays it, so the list is not fixed on that first call.
        early.Stop();
        idle.transform.SetParent(early.transform, false);
        idle.clip = new AnimationClip("Ban");
        early.Shot();
        Assert.True(idle.isPlaying);

        var fx = SimplePool.Spawn(Scenes.Effects[(int)EFFECT_TYPE.TANK_SHOT], Vector3.zero, Quaternion.identity);
        // The effect is still active at 0.9 s and gone by 1.1 s.
        Do("wait 0.9");
        Assert.True(fx.activeSelf);
        Do("wait 0.2");
        Assert.False(fx.activeSelf);

        var cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
        var start = GameObject.Find("Road0").transform.Find("Start");
        Assert.True(Live<GameManager>().EnemyStartPosition.Contains(start) && !Live<GameManager>().EnemyEndPosition.Contains(start));
        // Sum adds the camera position's three components.
        Assert.Equal(-2, cam.position.Sum());
        var view = cam.GetComponent<Camera>();
        Assert.True(view.InFrustum(start.position));
        // A point 10 units behind the camera and a point far to the left both fall outside the
        // view.
        Assert.False(view.InFrustum(cam.position - cam.forward * 10) || view.InFrustum(new Vector3(-100, 0, 10)));

        int escapes = 0;
        spin.RegisterListener(EVENT_ID.ON_ENEMY_ESCAPE, (sender, param) => escapes++);
        Do("wait 10");
        Assert.Equal(0, escapes);
        // With isPauseGame as the scene left it, ten seconds bring no escape; clearing it lets
        // tanks reach the end and raise ON_ENEMY_ESCAPE.
        GameState.isPauseGame = false;
        Do("wait 5");
        Assert.True(escapes > 0);
    }

    [Fact] // UpdateMgr: a changed file is fetched only with a new version, an unchanged one is kept and a stray one deleted.
    public void UpdateFetchesOnlyWhatChanged()
    {
        Launch();
        string home = Local("EncryptionData/Home.txt"), stray = Local("EncryptionData/Stray.txt");
        // The content changes while version.txt stays the same, so the relaunch must keep the old
        // Home.txt.
        File.WriteAllText(Path.Combine(ServerData, "resource/EncryptionData/Home.txt"), "new home");
        Relaunch();
        Assert.NotEqual("new home", File.ReadAllText(home));
        // The version bump alone triggers the refetch; Play.txt is backdated beforehand so the
        // assert shows it was kept and not downloaded again.
        File.WriteAllText(Path.Combine(ServerData, "version.txt"), "2");
        File.SetLastWriteTime(Local("EncryptionData/Play.txt"), Old);
        // A file and a folder the server does not list; both must be gone after the update.
        File.WriteAllText(stray, "stray");
        Directory.CreateDirectory(Local("EncryptionData/Old"));
        Relaunch();
        Assert.Equal("new home", File.ReadAllText(home));
        Assert.Equal(Old, File.GetLastWriteTime(Local("EncryptionData/Play.txt")));
        Assert.False(File.Exists(stray) || Directory.Exists(Local("EncryptionData/Old")));
        Assert.Equal("2", File.ReadAllLines(Local("ClientConfig.txt"))[0]);
    }

    [Theory] // GameState.Awake: a stored Language of 22 or 39 marks a returning player, any other value a first run.
    [InlineData(22, 50)]
    [InlineData(39, 50)]
    [InlineData(11, 0)]
    public void StoredLanguageMarksReturningPlayer(int language, int coin)
    {
        Directory.CreateDirectory(Data);
        PlayerPrefs.SetInt("Language", language);
        PlayerPrefs.SetInt("coin", 50);
        PlayerPrefs.Save();
        Launch();
        Assert.Equal(coin, GameState.coin);
        // On a first run the stored 50 coins become 0 and Language becomes 10; for 22 or 39 both
        // stored values survive.
        Assert.Equal(coin == 0 ? 10 : language, (int)GameState.Language);
    }

    [Fact] // SDKItem: a video creative from the ad server is fetched and the downloaded file played, and an eight-digit colour keeps its alpha.
    public void VideoCreativeIsRead()
    {
        string creative = Path.Combine(ServerData, "ads/creative.json");
        // The two trailing hex digits set alpha 0x80, which is 128, matching the 128/255 checked
        // on the Background texture below.
        File.WriteAllText(creative, File.ReadAllText(creative).Replace("#1E90FF", "#1E90FF80")
            .Replace("\"PlayVideo\":0,\"VideoUrl\":\"\"", "\"PlayVideo\":1,\"VideoUrl\":\"https:\\/\\/games.adnetwork.example\\/img\\/image.png\""));
        Launch();
        SDKManager.Instance.RequestShow();
        // The file is saved as DataCache/video.ogv whatever the URL's extension, and the
        // VideoPlayer is pointed at that path instead of the URL.
        Assert.True(File.Exists(Local("DataCache/video.ogv")) && Live<PlayVideo>());
        Assert.Equal(Path.GetFullPath(Local("DataCache/video.ogv")), Path.GetFullPath(Live<UnityEngine.Video.VideoPlayer>().url));
        Assert.Null(GameObject.Find("ImageShow"));
        Assert.Equal(128 / 255f, GameObject.Find("Background").GetComponent<UITexture>().color.a, 3);
    }
}
