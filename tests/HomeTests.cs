/*
 * Drives the Home scene through the example host as a player would, checking windows, shop,
 * purchases, daily spin, settings, language, social buttons, install rewards and ads, and what of
 * them survives a relaunch on the same data folder. Most steps go through Click, which presses a
 * handler method via Game.Do and then waits a second for window tweens. Some tests call handler
 * methods directly, or set GameState or UnityPurchasing.TestPays first to reach a case. Expected
 * figures are written as Figures gives them: coin, then Ray3, Artillery and Rocket ammo, with
 * ListActivePlayer as its digits joined, one per tank.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// Read afresh at each use, since every Launch builds new scenes and new handlers.
    /// </summary>
    static HomeHandler H => HomeHandler.Instance;
    static AdMobHandler AdMob => AdMobHandler.Instance;
    /// <summary>
    /// T gives the loaded language's text for a key; Msg turns its escaped \n pairs into real line
    /// breaks, as the shop message label holds them.
    /// </summary>
    static string T(string key) => LanguageModel.Instance.getText(key);
    static string Msg(string key) => T(key).Replace("\\n", "\n");
    static string Figures() => $"{GameState.coin} {GameState.currAmmoRay3} {GameState.currAmmoArtillery} {GameState.currAmmoRocket}";
    /// <summary>
    /// The shop's info panel as name|about|info|cost; Item builds the same from language keys, such
    /// as _TANK_NAME_3 for tank 3, with the cost given.
    /// </summary>
    static string Info() => string.Join("|", H.lbl_ShopInfo_Name.text, H.lbl_ShopInfo_About.text, H.lbl_ShopInfo_Info.text, H.lbl_ShopCost.text);
    static string Item(string kind, int i, string cost) => string.Join("|", new[] { "NAME", "ABOUT", "INFO" }.Select(f => T($"_{kind}_{f}_{i}"))) + "|" + cost;
    /// <summary>
    /// Counts logged lines naming a shown interstitial, so the asserts check a running total.
    /// </summary>
    static int Interstitials() => Host.Logs.Count(l => l.Contains("interstitial shown"));

    // A button press, then a second for the windows to fly.
    string Click(string target)
    {
        // Game.Do answers empty when pressed, off when the handler's own button is hidden or its
        // collider is off, and refused while UIButton.canClick is false. A word after the method
        // names the made-up button, which is UIButton.current while the handler runs, so a
        // trailing 3 chooses item 3.
        string output = Game.Do("click " + target);
        Do("wait 1");
        return output;
    }

    // Windows fly in, the title twinkles, the sky and weather change every 4 s, background tanks drive down the roads.
    [Fact]
    public void HomeScreen()
    {
        Launch();
        // The title flies out when the shop opens and back when it closes, and the Play button
        // hides and returns with it.
        Assert.Equal(H._titleInPoint.position, H.TitleWindow.position);
        Click("HomeHandler.btn_Shop_Click");
        Assert.False(H.Play_Button.activeSelf);
        Assert.Equal(H._titleOutPoint.position, H.TitleWindow.position);
        Click("HomeHandler.btn_CloseShop_Click");
        Assert.True(H.Play_Button.activeSelf);
        Assert.Equal(H._titleInPoint.position, H.TitleWindow.position);
        // The sky index is the most opaque of the four background textures.
        int Sky() => Enumerable.Range(0, 4).OrderBy(i => -H.ListTextureBackground[i].color.a).First();
        int weather = 0;
        float titleAlpha = 1;
        Do("wait 1");
        for (int i = 0, sky = Sky(); i < 4; i++)
        {
            // Forty 0.1 s waits make one 4 s period; the title's lowest alpha over all of them
            // shows the twinkle.
            for (int f = 0; f < 40; f++, titleAlpha = System.Math.Min(titleAlpha, H.titleTweenAlpha.value)) Do("wait 0.1");
            // Each period moves the sky on by one, wrapping from 3 to 0.
            Assert.Equal((sky + 1) % 4, sky = Sky());
            // Rain may show only with sky 1, and fog only with sky 0.
            Assert.True((!H.Rain.activeSelf || sky == 1) && (!H.Fog.activeSelf || sky == 0));
            // Bit 1 records rain and bit 2 fog, so 3 below means both were seen during the four
            // periods.
            weather |= (H.Rain.activeSelf ? 1 : 0) | (H.Fog.activeSelf ? 2 : 0);
        }
        Assert.Equal(3, weather);
        Assert.True(titleAlpha < 1);
        // At least one background enemy has driven more than a unit below Scenes.StartZ while
        // staying on one of the five road lines.
        Assert.Contains(Object.FindObjectsOfType<EnemyController>(), e => e.transform.position.z < Scenes.StartZ - 1 && Enumerable.Range(0, 5).Any(r => System.Math.Abs(e.transform.position.x - Scenes.RoadX(r)) < 0.01f));
    }

    // The shop opens and closes; each tab's items show their localised name, about, info and cost.
    [Fact]
    public void Shop()
    {
        Launch();
        Click("HomeHandler.btn_Shop_Click");
        Assert.True(H.ShopBack_Button.activeSelf && H.Shop_Camera.activeSelf && H.CharacterTap.activeSelf);
        // The shop opens on the tank tab with tank 0 chosen, whose cost is 0.
        Assert.Equal("Scout|A light starter tank.|Skill: Turret, an auto gun that keeps firing.|0", Info());
        Click("HomeHandler.btn_ShopChooseItem_Click 3");
        Assert.Equal(Item("TANK", 3, "1000"), Info());
        Click("HomeHandler.btn_BulletTap_Click");
        Assert.True(H.BulletTap.activeSelf && !H.CharacterTap.activeSelf);
        Assert.Equal(Item("BULLET", 0, "50"), Info());
        Click("HomeHandler.btn_ShopChooseItem_Click 2");
        Assert.Equal(Item("BULLET", 2, "70"), Info());
        Click("HomeHandler.btn_GoldTap_Click");
        // Gold is bought with money, so its cost shows as a price, not coins.
        Assert.Equal(Item("GOLD", 0, "0.99"), Info());
        Click("HomeHandler.btn_ShopChooseItem_Click 2");
        Assert.Equal(Item("GOLD", 2, "6.99"), Info());
        Click("HomeHandler.btn_CloseShop_Click");
        Assert.False(H.ShopBack_Button.activeSelf || H.Shop_Camera.activeSelf);
    }

    // Buying a tank with coins, then equipping it; too few coins fail and an owned tank charges nothing.
    [Fact]
    public void BuyAndEquipTank()
    {
        Launch();
        Click("HomeHandler.btn_Shop_Click");
        // Tank 1 costs 500, one coin more than set below.
        Click("HomeHandler.btn_ShopChooseItem_Click 1");
        GameState.coin = 499;
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.Equal(Msg("_PURCHASE_FAIL_"), H.lbl_ShopMessage.text);
        // The coins stay, and ListActivePlayer still reads 1000: only tank 0 unlocked.
        Assert.Equal("499 1000", GameState.coin + " " + string.Join("", GameState.ListActivePlayer));
        GameState.coin = 1100;
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.Equal(Msg("_PURCHASE_SUCCESS_"), H.lbl_ShopMessage.text);
        // 1100 less 500 leaves 600, and tank 1's digit turns to 1.
        Assert.Equal("600", H.lbl_ShopCoin.text);
        Assert.Equal(T("_EQUIP_"), H.lbl_ShopBuyNow.text);
        // On an owned tank the same button equips it and closes the buy window.
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.False(H.WindowsShopBuy.activeSelf);
        Relaunch();
        // After the relaunch tank 1 is current, with coins and unlocks kept.
        Assert.Equal("1 600 1100", $"{GameState.currTank} {GameState.coin} {string.Join("", GameState.ListActivePlayer)}");
    }

    // Ammo packs bought with coins and kept; too few coins fail.
    [Fact]
    public void BuyAmmo()
    {
        Launch();
        Click("HomeHandler.btn_Shop_Click");
        Click("HomeHandler.btn_BulletTap_Click");
        // Bullet item 0 costs 50.
        GameState.coin = 49;
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.Equal(Msg("_PURCHASE_FAIL_"), H.lbl_ShopMessage.text);
        Assert.Equal("49 0 0 0", Figures());
        GameState.coin = 100;
        // Item 3 costs 100 and gives 10 of each ammo, leaving 0 coins.
        Click("HomeHandler.btn_ShopChooseItem_Click 3");
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.Equal(Msg("_PURCHASE_SUCCESS_"), H.lbl_ShopMessage.text);
        Relaunch();
        Assert.Equal("0 10 10 10", Figures());
    }

    // Gold and remove-ads with money: unpaid fails and changes nothing; paid adds the gold or removes the ads.
    [Fact]
    public void BuyGoldAndRemoveAds()
    {
        Launch();
        Click("HomeHandler.btn_Shop_Click");
        Click("HomeHandler.btn_GoldTap_Click");
        // With TestPays false the store does not pay: a fail message, no gold, and the loading
        // cover is down again.
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.Equal(Msg("_PURCHASE_FAIL_"), H.lbl_ShopMessage.text);
        Assert.False(H.Load.activeSelf);
        Assert.Equal(0, GameState.coin);
        UnityPurchasing.TestPays = true;
        // Gold item 0 adds 100 coins.
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.Equal(Msg("_PURCHASE_SUCCESS_"), H.lbl_ShopMessage.text);
        Click("HomeHandler.btn_ShopChooseItem_Click 3");
        // Item 3 removes the ads: the buy window closes and the banner hides, and isAds 1 is kept
        // after the relaunch.
        Click("HomeHandler.btn_ShopBuy_Click");
        Assert.False(H.WindowsShopBuy.activeSelf || AdMob.bannerView.isShown);
        Relaunch();
        Assert.Equal(100, GameState.coin);
        Assert.Equal(1, AdMob.isAds);
    }

    // Restore purchases: not supported on Android, nothing to restore on iOS.
    [Fact]
    public void RestorePurchases()
    {
        Launch();
        Click("HomeHandler.btn_Restore_Click");
        // On the default platform the restore button reports success.
        Assert.Equal(Msg("_PURCHASE_SUCCESS_"), H.lbl_ShopMessage.text);
        Host.platform = RuntimePlatform.IPhonePlayer;
        // On iPhone the restore runs and its callback logs false, so the message is fail and the
        // loading cover comes down.
        Click("HomeHandler.btn_Restore_Click");
        Assert.Equal(Msg("_PURCHASE_FAIL_"), H.lbl_ShopMessage.text);
        Assert.True(Logged("RestorePurchases continuing: False"));
        Assert.False(H.Load.activeSelf);
    }

    // The daily spin gives a prize that is kept, counts down 24 h and stays off when opened again within them.
    [Fact]
    public void DailySpin()
    {
        Launch();
        Click("HomeHandler.btn_SpinBonus_Click");
        Assert.True(H.btn_Spin.enabled);
        // A fixed seed makes the spin repeatable.
        Random.InitState(1);
        Click("HomeHandler.btn_Spin_Click");
        // Eight seconds let the wheel stop and the prize be given.
        Do("wait 8");
        Assert.Contains(H.lbl_SpinGiveName.text, H.ListGiveName);
        // The countdown starts at 24 hours; the second pattern allows up to ten seconds gone
        // before the read.
        Assert.Matches("^(24 : 00 : 00|23 : 59 : 5)", H.lbl_SpinTimeLeftCount.text);
        // Any prize changes at least one of the four figures.
        string prize = Figures();
        Assert.NotEqual("0 0 0 0", prize);
        Click("HomeHandler.btn_CloseSpin_Click");
        Assert.False(H.SpinBackButton.activeSelf);
        Relaunch();
        Assert.Equal(prize, Figures());
        Click("HomeHandler.btn_SpinBonus_Click");
        // Within the 24 hours the spin button is hidden or its collider off, so Game.Do answers
        // off and no second prize comes.
        Assert.Equal("off", Click("HomeHandler.btn_Spin_Click"));
        Assert.Equal(prize, Figures());
    }

    // Settings from Home switch music, sound and control side, kept; closing returns Home (from Pause: PlayTests).
    [Fact]
    public void Settings()
    {
        Launch();
        var s = SettingHandler.Instance;
        Click("HomeHandler.btn_Setting_Click");
        Assert.True(s.SettingsWindow.activeSelf && !H.Play_Button.activeSelf);
        // These three run without the second's wait; from the defaults, music goes 1 to 0, sound 1
        // to 0 and control 0 to 1.
        Do("click SettingHandler.btn_Music_Click", "click SettingHandler.btn_Sound_Click", "click SettingHandler.btn_Control_Click");
        Click("SettingHandler.btn_CloseSettings_Click");
        Assert.True(!s.SettingsWindow.activeSelf && H.Play_Button.activeSelf);
        // The music source follows at once; the figures below come back from PlayerPrefs through
        // the relaunch.
        Assert.Equal(0, s.BGM.volume);
        Relaunch();
        Assert.Equal("0 0 1", $"{GameState.volumeBGM} {GameState.volumeSFX} {GameState.control}");
    }

    // Every text the scripts ask for exists in the three languages; a change in settings updates the shop and prize texts.
    [Fact]
    public void Language()
    {
        Launch();
        // 57 keys: name, about and info of four items in each of three tabs, eight prize names and
        // infos, and five single texts.
        var keys = new[] { "TANK", "BULLET", "GOLD" }.SelectMany(k => new[] { "NAME", "ABOUT", "INFO" }.SelectMany(f => Enumerable.Range(0, 4).Select(i => $"_{k}_{f}_{i}")))
            .Concat(Enumerable.Range(0, 8).SelectMany(i => new[] { "_GIVE_NAME_" + i, "_GIVE_INFO_" + i }))
            .Concat(new[] { "_BUY_NOW_", "_EQUIP_", "_WAVE_", "_PURCHASE_SUCCESS_", "_PURCHASE_FAIL_" }).ToArray();
        var all = new[] { SystemLanguage.English, SystemLanguage.Vietnamese, SystemLanguage.Japanese }.Select(lang =>
        {
            LanguageModel.Instance.InitLang(lang);
            // A text equal to its own key counts as missing.
            Assert.All(keys, k => Assert.NotEqual(k, T(k)));
            return string.Join("|", keys.Select(T));
        });
        // Distinct enumerates the lazy Select, so each language loads here; three distinct joins
        // mean no two languages give the same texts.
        Assert.Equal(3, all.Distinct().Count());
        // The loop leaves Japanese loaded, so English is set back before the settings button moves
        // it on.
        LanguageModel.Instance.InitLang(SystemLanguage.English);
        Click("HomeHandler.btn_Setting_Click");
        // One press cycles English to Vietnamese.
        Click("SettingHandler.btn_Language_Click");
        Click("SettingHandler.btn_CloseSettings_Click");
        Click("HomeHandler.btn_Shop_Click");
        Assert.Equal(SystemLanguage.Vietnamese, GameState.Language);
        Assert.Equal("Trinh Sát", H.lbl_ShopInfo_Name.text);
        Assert.Equal(T("_GIVE_NAME_0"), H.ListGiveName[0]);
        // The prize names are rebuilt in the new language, not left in English.
        Assert.NotEqual("10 Ray3 Ammo", H.ListGiveName[0]);
    }

    // The leaderboard and achievements buttons open the platform's UIs.
    [Fact]
    public void LeaderboardAndAchievements()
    {
        Launch();
        Click("HomeHandler.btn_Leaderboard_Click");
        // LeaderboardHandler's listeners for the Home buttons' events reach Social, whose UI calls
        // show in the log.
        Assert.True(Logged("Social.ShowLeaderboardUI"));
        Click("HomeHandler.btn_Achievement_Click");
        Assert.True(Logged("Social.ShowAchievementsUI"));
    }

    // The Facebook button signs in with read permissions (the stand-in refuses).
    [Fact]
    public void FacebookSignIn()
    {
        Launch();
        Click("HomeHandler.btn_Facebook_Click");
        Assert.True(Logged("Facebook: sign-in with public_profile,email"));
        // Login logs the refusal as a login error, so its success callback never runs.
        Assert.True(Logged("Facebook login error: Not signed in"));
    }

    // Install reward lists the server's apps with icons, points and installed state; choosing one opens its store page; coming back checks it.
    [Fact]
    public void InstallReward()
    {
        Launch();
        Click("HomeHandler.btn_InstallReward_Click");
        // The loading cover stays while the server's list and icons download; five seconds let
        // them arrive.
        Assert.True(H.Load.activeSelf);
        Do("wait 5");
        // Each listed app is an object named by its index from 1, as SDKButton reads it back.
        var item = GameObject.Find("1").transform;
        Assert.Equal("Block Farm", item.Find("3.Name").GetComponent<UILabel>().text);
        Assert.Equal("+ 100 Points", item.Find("4.Point").GetComponent<UILabel>().text);
        Assert.NotNull(item.Find("2.Icon").GetComponent<UITexture>().mainTexture);
        Assert.False(item.Find("5.Deactive").gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("2"));
        Do("press 1");
        Assert.True(Logged("OpenURL market://details?id=example.games.blockfarm"));
        // Pausing and resuming brings the install check, and the app is not installed here.
        Do("pause", "resume");
        Assert.True(Logged("Missing App!"));
    }

    // The cross-promotion ad shows by screen shape, with store, more-games and a close button that appears after its time.
    [Fact]
    public void CrossPromotionAd()
    {
        Launch();
        // The default screen is wider than tall, so the landscape prefab shows.
        SDKManager.Instance.RequestShow();
        Do("wait 1");
        Assert.NotNull(GameObject.Find("UI_Landscape(Clone)"));
        // The close button is not there yet; it appears after the three seconds waited below.
        Assert.Null(GameObject.Find("Btn_Close"));
        Do("press Btn_Store", "press Btn_MoreGame", "wait 3");
        Assert.True(Logged("OpenURL market://details?id=example.games.skyracer"));
        Assert.True(Logged("OpenURL http://games.adnetwork.example/games"));
        // A portrait resolution makes the next show use the portrait prefab.
        Screen.SetResolution(720, 1280, true);
        Do("press Btn_Close", "wait 1");
        Assert.Null(GameObject.Find("UI_Landscape(Clone)"));
        SDKManager.Instance.RequestShow();
        Do("wait 1");
        Assert.NotNull(GameObject.Find("UI_Portrail(Clone)"));
    }

    // SDKManager: a failed asset download or ad request marks the ad failed, so RequestShow asks again and a later one shows it.
    [Fact]
    public void FailedAdIsAskedAgain()
    {
        string creative = Path.Combine(ServerData, "ads/creative.json"), text = File.ReadAllText(creative);
        // The creative points its icon at a file the server lacks, so the launch's asset download
        // fails; JSON escapes the slash, hence the backslash.
        File.WriteAllText(creative, text.Replace("img\\/icon.png", "img\\/none.png"));
        Launch();
        // Restored, so asking again can succeed.
        File.WriteAllText(creative, text);
        void ShowsAfterRetry()
        {
            // The first RequestShow finds the ad failed and only asks again; the second shows it.
            SDKManager.Instance.RequestShow();
            Do("wait 1");
            Assert.Null(GameObject.Find("UI_Landscape(Clone)"));
            SDKManager.Instance.RequestShow();
            Do("wait 1");
            Assert.NotNull(GameObject.Find("UI_Landscape(Clone)"));
        }
        ShowsAfterRetry();
        // A launch without the server makes the ad request itself fail; with the server back, the
        // same two-step pattern holds.
        StopServer();
        Relaunch();
        StartServer();
        ShowsAfterRetry();
    }

    // The banner shows in shop, spin, settings, pause and game over only; an interstitial every third game over; remove-ads stops both (the video: PlayTests).
    [Fact]
    public void Ads()
    {
        Launch();
        Assert.False(AdMob.bannerView.isShown);
        // Each Home window shows the banner while open and hides it on close.
        foreach (var (open, close) in new[] { ("HomeHandler.btn_Shop_Click", "HomeHandler.btn_CloseShop_Click"), ("HomeHandler.btn_SpinBonus_Click", "HomeHandler.btn_CloseSpin_Click"), ("HomeHandler.btn_Setting_Click", "SettingHandler.btn_CloseSettings_Click") })
        {
            Click(open);
            Assert.True(AdMob.bannerView.isShown);
            Click(close);
            Assert.False(AdMob.bannerView.isShown);
        }
        Click("HomeHandler.btn_Play_Click");
        Do("wait 2");
        Assert.False(AdMob.bannerView.isShown);
        Click("PlayHandler.btn_Pause_Click");
        Assert.True(AdMob.bannerView.isShown);
        Click("PlayHandler.btn_Resume_Click");
        Assert.False(AdMob.bannerView.isShown);
        // Six rounds: each posts an enemy escape, waits, then replays.
        for (int i = 1; i <= 6; i++)
        {
            if (i == 4)
            {
                // Before the fourth round, GOLD_4 is paid for, which removes the ads.
                UnityPurchasing.TestPays = true;
                IAPController.Instance.OnShopBuy(SHOP_TYPE.GOLD_4);
            }
            AdMob.PostEvent(EVENT_ID.ON_ENEMY_ESCAPE);
            Do("wait 1");
            // So the banner shows after the escape in rounds 1 to 3 only.
            Assert.Equal(i < 4, AdMob.bannerView.isShown);
            // The third round shows the one interstitial; after the purchase none follow.
            Assert.Equal(i < 3 ? 0 : 1, Interstitials());
            Click("PlayHandler.btn_Replay_Click");
        }
    }

    // IAPController.OnShopBuy: each shop type's price and what it adds, paid with exactly the price.
    [Theory]
    [InlineData(SHOP_TYPE.TANK_1, 0, "0 0 0 0 1000 0")]
    [InlineData(SHOP_TYPE.TANK_2, 500, "0 0 0 0 1100 0")]
    [InlineData(SHOP_TYPE.TANK_3, 600, "0 0 0 0 1010 0")]
    [InlineData(SHOP_TYPE.TANK_4, 1000, "0 0 0 0 1001 0")]
    [InlineData(SHOP_TYPE.BULLET_1, 50, "0 10 0 0 1000 0")]
    [InlineData(SHOP_TYPE.BULLET_2, 60, "0 0 10 0 1000 0")]
    [InlineData(SHOP_TYPE.BULLET_3, 70, "0 0 0 10 1000 0")]
    [InlineData(SHOP_TYPE.BULLET_4, 100, "0 10 10 10 1000 0")]
    [InlineData(SHOP_TYPE.GOLD_1, 0, "100 0 0 0 1000 0")]
    [InlineData(SHOP_TYPE.GOLD_2, 0, "500 0 0 0 1000 0")]
    [InlineData(SHOP_TYPE.GOLD_3, 0, "1000 0 0 0 1000 0")]
    [InlineData(SHOP_TYPE.GOLD_4, 0, "0 0 0 0 1000 1")]
    public void ShopPrices(SHOP_TYPE type, int coins, string after)
    {
        Launch();
        UnityPurchasing.TestPays = true;
        GameState.coin = coins;
        IAPController.Instance.OnShopBuy(type);
        // Figures, then ListActivePlayer's digits, then isAds: for TANK_2, 500 coins fall to 0 and
        // the second digit turns 1, giving 0 0 0 0 1100 0.
        Assert.Equal(after, $"{Figures()} {string.Join("", GameState.ListActivePlayer)} {AdMob.isAds}");
        Relaunch();
        // The same after a relaunch, so every change is saved.
        Assert.Equal(after, $"{Figures()} {string.Join("", GameState.ListActivePlayer)} {AdMob.isAds}");
    }

    // HomeHandler.OnSpinBonus: the wheel's angle picks the sector, its prize is added and kept, and its name shown.
    [Theory]
    [InlineData(10, 0, "0 10 0 0")]
    [InlineData(350, 0, "0 10 0 0")]
    [InlineData(50, 1, "50 0 0 0")]
    [InlineData(90, 2, "0 0 0 10")]
    [InlineData(140, 3, "0 0 0 0")]
    [InlineData(180, 4, "200 0 0 0")]
    [InlineData(230, 5, "0 0 0 0")]
    [InlineData(270, 6, "0 0 10 0")]
    [InlineData(320, 7, "100 0 0 0")]
    public void SpinSectors(float angle, int give, string prize)
    {
        Launch();
        // Sector 0 holds both 10° and 350°, so it spans 0°; sectors 3 and 5 change none of the
        // four figures.
        H.SpinWheel.rotation = Quaternion.Euler(0, 0, angle);
        // Called directly, with no spin: the wheel's set angle alone picks the sector.
        H.OnSpinBonus();
        Do("wait 1");
        Assert.Equal(H.ListGiveName[give], H.lbl_SpinGiveName.text);
        Relaunch();
        Assert.Equal(prize, Figures());
    }

    // AdMobHandler.OnShowInterstitial: shown at the third call while one is loaded, else at the first loaded call after; the count restarts.
    [Fact]
    public void InterstitialCount()
    {
        Launch();
        for (int i = 1; i <= 6; i++)
        {
            AdMob.OnShowInterstitial();
            // Integer division: calls 1 and 2 show none, call 3 the first, call 6 the second.
            Assert.Equal(i / 3, Interstitials());
        }
        AdMob.interstitial.Destroy();
        // With none loaded, four calls pass the third without showing.
        for (int i = 0; i < 4; i++) AdMob.OnShowInterstitial();
        Assert.Equal(2, Interstitials());
        AdMob.interstitial.LoadAd(null);
        // Once loaded, the next call shows and the count restarts, so the call after it shows
        // nothing.
        AdMob.OnShowInterstitial();
        Assert.Equal(3, Interstitials());
        AdMob.OnShowInterstitial();
        Assert.Equal(3, Interstitials());
    }
}
