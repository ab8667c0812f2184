/*
 * Drives the home scene's menus. It slides the home, shop and daily-spin panels in and out with
 * DOTween moves and NGUI tweens, cycles the sky backgrounds and weather, and turns shop and spin
 * choices into GameState changes saved to PlayerPrefs. Button handlers go through SwitchUI_Home,
 * which first flies out the panel named by _currUI and then brings in the requested one. In the
 * shop, currTap and currItem are the shared state that ShowModel reads to pick the model, the
 * texts and the buy or equip view. The wheel is started by btn_Spin_Click, turned and slowed in
 * FixedUpdate, and resolved by OnSpinBonus from its resting angle, while CheckTimeSpin and
 * CountTimeLeft gate the next spin on a stored timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Other scenes reach the menu through the static Instance and through the events registered in
/// Start. The static UIButton.canClick flag is cleared at the start of every panel animation and
/// set again in the tween's OnComplete callback, so clicks are ignored while panels move.
/// </summary>
public class HomeHandler : MonoBehaviour
{
    #region Param

    //Tap Name
    private const string tap_Character = "Character";
    /// <summary>
    /// These three tap names are the only values currTap is given, and the switches in ShowModel
    /// and btn_ShopChooseItem_Click branch on them.
    /// </summary>
    private const string tap_Bullet = "Bullet";
    private const string tap_Gold = "Gold";

    
    [Header("HOME")]
    public GameObject UI_Home;
    /// <summary>
    /// The panel currently shown. ClearUI_Home reads it to decide what to fly out before
    /// SwitchUI_Home overwrites it. Until the first switch it holds the enum's zero value.
    /// </summary>
    private UI _currUI;

    //Loading
    public GameObject Load;
    public TweenAlpha Load_Transparent_Tween;
    public TweenAlpha Load_Tween;

    [Header("SHOP")]
    public GameObject ShopBack_Button;
    public GameObject CharacterTap;
    public GameObject CharacterModel;
    public GameObject BulletModel;
    public GameObject[] ListCharacter;
    public GameObject[] ListSkill;
    public GameObject[] ListBullet;
    public TweenScale[] ListCharacter_Tween;
    public TweenScale[] ListBullet_Tween;
    public TweenScale[] ListGold_Tween;
    public GameObject CameraModel;

    public string[] ListTankName;
    public string[] ListTankAbout;
    public string[] ListTankInfo;

    public string[] ListBulletName;
    public string[] ListBulletAbout;
    public string[] ListBulletInfo;

    public string[] ListGoldName;
    public string[] ListGoldAbout;
    public string[] ListGoldInfo;

    public GameObject BulletTap;

    public GameObject GoldTap;

    public UITexture tex_Tank;

    public UITexture tex_Bullet;

    public UITexture tex_Gold;

    /// <summary>
    /// The item passed to IAPController.OnShopBuy. It is set by the tap handlers and by
    /// btn_ShopChooseItem_Click, and ShowModel never reads it.
    /// </summary>
    private SHOP_TYPE currShopType;

    public GameObject WindowsShopBuy;

    /// <summary>
    /// Which shop tab is open; it selects which parallel arrays ShowModel indexes with currItem.
    /// </summary>
    private string currTap;
    /// <summary>
    /// Index into the open tab's parallel arrays (models, tweens, names, costs). It comes from
    /// GameState.currTank, from zero on a tab switch, or from the clicked button's name.
    /// </summary>
    private int currItem;

    public Transform ShopTable_Bar;
    public Transform ShopInfo_Bar;

    public Transform ShopTable_InPoint;
    public Transform ShopTable_OutPoint;

    public Transform ShopInfo_InPoint;
    public Transform ShopInfo_OutPoint;

    public GameObject Shop_Camera;

    //Information
    public UILabel lbl_ShopInfo_Name;
    public UILabel lbl_ShopInfo_About;
    public UILabel lbl_ShopInfo_Info;
    public UILabel lbl_ShopBuyNow;
    public UILabel lbl_ShopCost;
    public GameObject ShopCost_Gold;
    public GameObject ShopCost_Money;
    public UILabel lbl_ShopCoin;

    public UITexture ShopBuyBar;
    public TweenAlpha ShopBuy_Tween;

    public GameObject ShopMessage;
    public TweenAlpha ShopMessage_Tween;
    public UILabel lbl_ShopMessage;
    public TypewriterEffect ShopMessage_Type;

    [Header("SPIN")]
    public string[] ListGiveInfo;
    public string[] ListGiveName;
    public TweenScale[] ListGivePack;
    public UITexture[] ListGiveIcon;
    public GameObject UI_Spin;
    public Transform SpinWheel;
    public SphereCollider btn_Spin;

    /// <summary>
    /// btn_Spin_Click sets this spin state and FixedUpdate consumes it. isSpin also makes
    /// btn_CloseSpin_Click do nothing while the wheel is moving.
    /// </summary>
    private bool isSpin = false;
    private bool isStopSpin = false;
    /// <summary>
    /// rSpeed is the wheel's turn in degrees for each fixed step. maxrSpeed keeps the starting
    /// value so that the slowdown step is a fixed fraction of it.
    /// </summary>
    private float rSpeed;
    private float maxrSpeed;
    /// <summary>
    /// timeSpin counts the seconds since the spin started; once it passes timeStopSpin, the
    /// slowdown begins.
    /// </summary>
    private float timeSpin = 0;
    private float timeStopSpin;

    public GameObject SpinBackButton;
    public Transform SpinInfo_Bar;
    public TweenScale SpinCircle_Tween;
    public Transform SpinLabel_Bar;

    public Transform SpinInfo_InPoint;
    public Transform SpinInfo_OutPoint;
    public Transform SpinLabel_UpPnoint;
    public Transform SpinLabel_DownPoint;

    public UILabel lbl_SpinGiveInfo;
    public UILabel lbl_SpinGiveName;
    public GameObject SpinYouGot;
    public UILabel lbl_SpinTimeLeftCount;

    /// <summary>
    /// Seconds left until the next spin is allowed. CountTimeLeft formats it and recomputes it each
    /// second.
    /// </summary>
    private int timeWait;

    [Header("WINDOW_BUTTON")]
    public float time2FlyWindows = 0.5f;

    /// <summary>
    /// True while the home panels are meant to be in. DelayFlyPlayDock checks it so that a late
    /// fly-out cannot pull the play dock away after a fly-in has started.
    /// </summary>
    private bool flyin = false;

    public Transform TitleWindow;

    public Transform Leaderboard_AchieBar;

    public Transform Setting_ShopBar;

    public Transform BottomBar;

    public Transform PlayDock;

    public Transform _titleInPoint;
    public Transform _titleOutPoint;

    public Transform _leaderboard_achie_InPoint;
    public Transform _leaderboard_achie_OutPoint;

    public Transform _setting_shop_InPoint;
    public Transform _setting_shop_OutPoint;

    public Transform _bottomBar_InPoint;
    public Transform _bottomBar_OutPoint;

    public Transform _playDock_InPoint;
    public Transform _playDock_OutPoint;

    public GameObject Play_Button;
    public TweenAlpha playTweenAlpha;
    public TweenAlpha titleTweenAlpha;

    /// <summary>
    /// Base delay between title twinkles; TitleTwinkling waits either this long or half of it.
    /// </summary>
    private float timeTwinklingTitle = 4f;

    [Header("BLUR_CAMERA")]
    #endregion

    #region Background
    [Header("BACKGROUND")]
    //sky
    bool isChangeEnvi = false;
    /// <summary>
    /// Index of the background fading in, cycled from 0 to 3 by ChangeEnvi. It also picks the
    /// weather in ChangeWeather.
    /// </summary>
    int currEnvi;
    /// <summary>
    /// Alpha change per rendered frame. Going from 0 to just over 1 takes about 67 frames, a little
    /// over a second at 60 fps.
    /// </summary>
    private float changeColorStep = 0.015f;
    public UITexture[] ListTextureBackground;

    //Weather
    [Header("Weather")]
    public GameObject Rain;
    public GameObject Fog;
    #endregion

    /// <summary>
    /// Only the first HomeHandler to wake registers itself; later instances leave Instance
    /// unchanged.
    /// </summary>
    public static HomeHandler Instance = null;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        // Language is set up first, because OnUpdateLanguage, triggered further down, reads texts
        // from LanguageModel.
        print("Init language: " + (int)GameState.Language);
        LanguageModel.Instance.InitLang(GameState.Language);
        
        StartCoroutine(TitleTwinkling(timeTwinklingTitle));
        
        // Resets the time scale, so the title tweens and wheel timers run even if a previous scene
        // left the game paused.
        Time.timeScale = 1;
        GameState.currSceen = "1.Home";
        // Showing the home panel also hides the banner. OnUpdateCoin fills the shop coin label
        // before the shop is ever opened.
        SwitchUI_Home(UI.HOME);
        OnUpdateCoin();

        currTap = tap_Character;

        //Event
        this.RegisterListener(EVENT_ID.ON_CLOSE_SETTINGS, (sender, param) =>
        {
            SwitchUI_Home(UI.HOME);
        });

        // These listeners let other scenes bring the menu back and keep the coin label and texts
        // current. They are registered before the language event below is posted.
        this.RegisterListener(EVENT_ID.ON_STOP_GAME, (sender, param) => { OnStopGame(); });
        this.RegisterListener(EVENT_ID.ON_UPDATE_COIN, (sender, param) => { OnUpdateCoin(); });


        this.RegisterListener(EVENT_ID.ON_PAUSE_GAME, (sender, param) => { OnPauseGameBlur(); });
        this.RegisterListener(EVENT_ID.ON_RESUME_GAME, (sender, param) => { OnResumGameClear(); });
        this.RegisterListener(EVENT_ID.ON_OVER_GAME, (sender, param) => { OnPauseGameBlur(); });
        this.RegisterListener(EVENT_ID.ON_REPLAY_GAME, (sender, param) => { OnResumGameClear(); });
        this.RegisterListener(EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) => { OnResumGameClear(); });
        this.RegisterListener(EVENT_ID.ON_UPDATE_LANGUAGE, (sender, param) => { OnUpdateLanguage(); });
        // Posted after the listener above exists, so this handler fills the localized shop and
        // spin text arrays right away.
        this.PostEvent(EVENT_ID.ON_UPDATE_LANGUAGE);
        print("Reload language: " + GameState.Language);

        // Once the title fade finishes forward, it plays back, so each PlayForward from
        // TitleTwinkling makes one blink out and back.
        EventDelegate.Set(titleTweenAlpha.onFinished, titleTweenAlpha.PlayReverse);

        isChangeEnvi = false;
        currEnvi = 0;
        // The first background change comes after 4 seconds. ChangeEnvi then reschedules itself
        // every 4 seconds while the home scene is current.
        StartCoroutine(ChangeEnvi(4));
        GameState.isPauseGame = true;

    }

    //update background
    void Update()
    {
        // While a change is active, the chosen background fades in and the other three fade out by
        // changeColorStep each frame. ListTextureBackground therefore needs at least four entries.
        if (isChangeEnvi)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i == currEnvi)
                {
                    // Alpha is allowed one step past 1. The change ends on the frame after it
                    // exceeds 1, and the other textures stop fading once they drop below 0.
                    if (ListTextureBackground[i].color.a <= 1)
                    {
                        ListTextureBackground[i].color = new Color(ListTextureBackground[i].color.r, ListTextureBackground[i].color.g, ListTextureBackground[i].color.b, ListTextureBackground[i].color.a + changeColorStep);
                    }
                    else
                    {
                        isChangeEnvi = false;
                    }
                }
                else
                {
                    if (ListTextureBackground[i].color.a >= 0)
                    {
                        ListTextureBackground[i].color = new Color(ListTextureBackground[i].color.r, ListTextureBackground[i].color.g, ListTextureBackground[i].color.b, ListTextureBackground[i].color.a - changeColorStep);
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        // Runs on the fixed step, so the wheel turns rSpeed degrees a step whatever the frame
        // rate. Time.deltaTime here gives the fixed step length.
        if (isSpin)
        {
            SpinWheel.Rotate(0, 0, rSpeed);
            timeSpin += Time.deltaTime;

            // The wheel spins at full speed for timeStopSpin seconds (2) before slowing begins.
            if (timeSpin > timeStopSpin)
                isStopSpin = true;
            if (isStopSpin)
            {
                if (rSpeed > 0)
                {
                    // Each step takes a 150th of the starting speed, so the wheel stops about 150
                    // fixed steps after slowing begins. At a 0.02 s step that is 3 seconds,
                    // whatever speed was drawn.
                    rSpeed -= (maxrSpeed / 150);
                }
                else
                {
                    // The spin ends here; OnSpinBonus reads the wheel's final angle to pick the
                    // reward.
                    isSpin = false;
                    OnSpinBonus();
                }
            }
        }
    }

    #region UI Manager
    //Control UI:
    private void SwitchUI_Home(UI ui)
    {
        // Does nothing once another scene has taken over currSceen, so events posted during play
        // cannot rebuild the home panels.
        if (GameState.currSceen != "1.Home")
            return;
        // The old panel has to leave before _currUI is reassigned in the switch below, because
        // ClearUI_Home decides what to fly out from the previous value.
        ClearUI_Home();
        switch (_currUI = ui)
        {
            case UI.HOME:
                StartCoroutine(HomeWindowsFlyIn());
                AdMobHandler.Instance.OnHideBanner();
                break;
            case UI.SHOP:
                ShopWindowsFlyIn();
                SwitchUI_Shop(UI.SHOP_CHARACTER);
                AdMobHandler.Instance.OnShowBanner();
                break;
            case UI.SETTINGS:
                // Settings is drawn elsewhere; this only posts the open event. ON_CLOSE_SETTINGS,
                // registered in Start, brings the home panel back.
                Instance.PostEvent(EVENT_ID.ON_OPEN_SETTINGS);
                AdMobHandler.Instance.OnShowBanner();
                break;
            case UI.SPIN:
                // The spin panel enters after a short delay so the home panels have started moving
                // out first.
                StartCoroutine(Delay4SpinWindowsFlyIn());
                AdMobHandler.Instance.OnShowBanner();
                break;
            default:
                // Used for UI.NONE when Play is pressed: the home panels leave and nothing
                // replaces them.
                HomeWindowsFlyOut();
                break;
        }
    }

    private void ClearUI_Home()
    {
        switch (_currUI)
        {
            case UI.HOME:
                HomeWindowsFlyOut();
                break;
            case UI.SHOP:
                ShopWindowsFlyOut();
                break;
            // The spin panel is removed by btn_CloseSpin_Click through Delay4SpinWindowsFlyOut,
            // not here.
            case UI.SPIN:
                break;
        }
    }

    private void OnStopGame()
    {
        // Called when a game ends. It marks the home scene current again, so SwitchUI_Home works,
        // and restarts the background and title loops that btn_Play_Click stopped.
        Time.timeScale = 1;
        GameState.currSceen = "1.Home";
        SwitchUI_Home(UI.HOME);
        StartCoroutine(ChangeEnvi(4));
        StartCoroutine(TitleTwinkling(timeTwinklingTitle));
    }

    private void OnUpdateCoin()
    {
        // Mirrors GameState.coin. It runs on ON_UPDATE_COIN, which OnSpinBonus posts after coin
        // rewards.
        lbl_ShopCoin.text = GameState.coin + "";
    }

    public void OnShowLoading()
    {
        // Both loading tweens restart from the beginning, so a second call replays them from
        // scratch.
        Load.SetActive(true);
        Load_Transparent_Tween.ResetToBeginning();
        Load_Transparent_Tween.PlayForward();
        Load_Tween.ResetToBeginning();
        Load_Tween.PlayForward();
    }

    public void OnHideLoading()
    {
        Load_Tween.PlayReverse();
        Load.SetActive(false);
    }

    public void OnShowMessage(string mess)
    {
        Debug.Log("Show");
        // The message label and its typewriter effect are reset together, so the new text is typed
        // from its first character.
        ShopMessage.SetActive(true);
        lbl_ShopMessage.text = mess;
        ShopMessage_Type.ResetToBeginning();
        ShopMessage_Tween.ResetToBeginning();
        ShopMessage_Tween.PlayForward();
    }

    void OnPauseGameBlur()
    {
    }

    void OnResumGameClear()
    {
    }

    void OnUpdateLanguage()
    {
        // All nine tank, bullet and gold arrays are indexed with the tank array's length, so the
        // bullet and gold arrays must be at least that long. Keys are a prefix plus the index, for
        // example _BULLET_NAME_2.
        for (int i = 0; i < ListTankName.Length; ++i)
        {
            ListTankName[i] = LanguageModel.Instance.getText("_TANK_NAME_" + i);
            ListTankAbout[i] = LanguageModel.Instance.getText("_TANK_ABOUT_" + i);
            ListTankInfo[i] = LanguageModel.Instance.getText("_TANK_INFO_" + i);

            ListBulletName[i] = LanguageModel.Instance.getText("_BULLET_NAME_" + i);
            ListBulletAbout[i] = LanguageModel.Instance.getText("_BULLET_ABOUT_" + i);
            ListBulletInfo[i] = LanguageModel.Instance.getText("_BULLET_INFO_" + i);

            ListGoldName[i] = LanguageModel.Instance.getText("_GOLD_NAME_" + i);
            ListGoldAbout[i] = LanguageModel.Instance.getText("_GOLD_ABOUT_" + i);
            ListGoldInfo[i] = LanguageModel.Instance.getText("_GOLD_INFO_" + i);
        }

        // Spin reward names and infos use the same index as the give number chosen in OnSpinBonus.
        for (int i = 0; i < ListGiveName.Length; ++i)
        {
            ListGiveName[i] = LanguageModel.Instance.getText("_GIVE_NAME_" + i);
            ListGiveInfo[i] = LanguageModel.Instance.getText("_GIVE_INFO_" + i);
        }
    }

    #region Home Scene

    public void btn_Play_Click()
    {
        // This stops every coroutine on the singleton, including the title, background and spin
        // timer loops. It runs before SwitchUI_Home, so the play-dock delay started by the fly-out
        // still runs.
        Instance.StopAllCoroutines();
        SwitchUI_Home(UI.NONE);
        // The game scene at build index 2 is added on top, so this scene and its listeners stay
        // loaded for OnStopGame.
        SceneManager.LoadScene(2, LoadSceneMode.Additive);
    }

    public void btn_Leaderboard_Click()
    {
        Instance.PostEvent(EVENT_ID.ON_SHOW_LEADERBOARD);
    }

    public void btn_Achievement_Click()
    {
        Instance.PostEvent(EVENT_ID.ON_SHOW_ACHIEVEMENT);
    }

    public void btn_InstallReward_Click()
    {
        // The loading overlay is shown before the SDK call. Hiding it is left to whoever calls
        // OnHideLoading.
        OnShowLoading();
        SDKManager.Instance.ShowAppList();
    }

    public void btn_Shop_Click()
    {
        OnUpdateCoin();
        // The shop opens on the equipped tank, because SwitchUI_Shop(UI.SHOP_CHARACTER) calls
        // ShowModel with this index.
        currItem = GameState.currTank;
        SwitchUI_Home(UI.SHOP);
    }

    public void btn_Setting_Click()
    {
        SwitchUI_Home(UI.SETTINGS);
    }

    public void btn_Facebook_Click()
    {
        FacebookHandler.Instance.FacebookLoginWithRead();
    }

    #endregion

    #region ShopScene
    private void SwitchUI_Shop(UI ui)
    {
        // Every tab's texture and panel is hidden first, so only the chosen one stays visible.
        ClearUI_Shop();
        switch (ui)
        {
            case UI.SHOP_CHARACTER:
                tex_Tank.enabled = true;
                CharacterTap.SetActive(true);
                currTap = tap_Character;
                ShowModel();
                break;
            case UI.SHOP_BULLET:
                tex_Bullet.enabled = true;
                BulletTap.SetActive(true);
                currTap = tap_Bullet;
                ShowModel();
                break;
            case UI.SHOP_GOLD:
                tex_Gold.enabled = true;
                GoldTap.SetActive(true);
                currTap = tap_Gold;
                ShowModel();
                break;
            default:
                break;
        }
    }

    public void btn_CharacterTap_Click()
    {
        currItem = GameState.currTank;
        // Casts the equipped tank index directly to SHOP_TYPE, so the entry it selects depends on
        // that enum's numbering.
        currShopType = (SHOP_TYPE)GameState.currTank;

        SwitchUI_Shop(UI.SHOP_CHARACTER);
    }

    public void btn_BulletTap_Click()
    {
        // Bullet and gold tabs always open on their first item.
        currItem = 0;
        currShopType = SHOP_TYPE.BULLET_1;

        SwitchUI_Shop(UI.SHOP_BULLET);
    }

    public void btn_GoldTap_Click()
    {
        currItem = 0;
        currShopType = SHOP_TYPE.GOLD_1;

        SwitchUI_Shop(UI.SHOP_GOLD);
    }

    public void btn_CloseShop_Click()
    {
        SwitchUI_Home(UI.HOME);
    }

    private void ClearUI_Shop()
    {
        CharacterTap.SetActive(false);
        BulletTap.SetActive(false);
        GoldTap.SetActive(false);
        tex_Tank.enabled = false;
        tex_Bullet.enabled = false;
        tex_Gold.enabled = false;
    }

    public void btn_Restore_Click()
    {
        IAPController.Instance.RestorePurchases();
    }

    public void btn_ShopChooseItem_Click()
    {
        // The clicked button's GameObject name must be a plain integer such as "2". Any other name
        // makes int.Parse throw before anything changes.
        currItem = int.Parse(UIButton.current.name);
        ShowModel();

        // Maps the index to a SHOP_TYPE for the current tab. An index outside 0 to 3 leaves
        // currShopType as it was. ShowModel has already run above, and it does not use
        // currShopType.
        switch (currTap)
        {
            case tap_Character:
                switch (currItem)
                {
                    case 0:
                        currShopType = SHOP_TYPE.TANK_1;
                        break;
                    case 1:
                        currShopType = SHOP_TYPE.TANK_2;
                        break;
                    case 2:
                        currShopType = SHOP_TYPE.TANK_3;
                        break;
                    case 3:
                        currShopType = SHOP_TYPE.TANK_4;
                        break;
                    default:
                        break;
                }
                break;
            case tap_Bullet:
                switch (currItem)
                {
                    case 0:
                        currShopType = SHOP_TYPE.BULLET_1;
                        break;
                    case 1:
                        currShopType = SHOP_TYPE.BULLET_2;
                        break;
                    case 2:
                        currShopType = SHOP_TYPE.BULLET_3;
                        break;
                    case 3:
                        currShopType = SHOP_TYPE.BULLET_4;
                        break;
                    default:
                        break;
                }
                break;
            case tap_Gold:
                switch (currItem)
                {
                    case 0:
                        currShopType = SHOP_TYPE.GOLD_1;
                        break;
                    case 1:
                        currShopType = SHOP_TYPE.GOLD_2;
                        break;
                    case 2:
                        currShopType = SHOP_TYPE.GOLD_3;
                        break;
                    case 3:
                        currShopType = SHOP_TYPE.GOLD_4;
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }

    /**
     * Show model buyed
     */
    private void ShowModel()
    {
        // Each tab shows the item at currItem, resets every other item's tween and scale, and then
        // decides whether the buy window is shown and with which label.
        switch (currTap)
        {
            case tap_Character:
                CharacterModel.SetActive(true);
                BulletModel.SetActive(false);
                CameraModel.SetActive(true);
                ShopCost_Money.SetActive(false);
                // ListSkill, ListCharacter_Tween and the tank text arrays are read at the same
                // index as ListCharacter, so they must be at least as long.
                for (int i = 0; i < ListCharacter.Length; i++)
                {
                    if (i == currItem)
                    {
                        ListCharacter[i].SetActive(true);
                        ListSkill[i].SetActive(true);
                        ListCharacter_Tween[i].PlayForward();
                        lbl_ShopInfo_Name.text = ListTankName[i];
                        lbl_ShopInfo_About.text = ListTankAbout[i];
                        lbl_ShopInfo_Info.text = ListTankInfo[i];
                        lbl_ShopCost.text = IAPController.TANK_COST[i] + "";
                    }
                    else
                    {
                        ListCharacter[i].SetActive(false);
                        ListSkill[i].SetActive(false);
                        // The tween is disabled and the scale reset to one so that a half-played
                        // pop from an earlier selection does not leave a model mis-sized.
                        ListCharacter_Tween[i].enabled = false;
                        ListCharacter_Tween[i].transform.localScale = Vector3.one;
                    }
                }

                // A zero entry shows the buy-now label with its cost. A non-zero entry shows Equip
                // without a cost when the tank is not the one equipped, and hides the buy window
                // when it is.
                if (GameState.ListActivePlayer[currItem] == 0)
                {
                    // The fill animation restarts only if the window was hidden, so moving between
                    // items while it is open does not replay the bar.
                    if (!WindowsShopBuy.activeSelf)
                    {
                        WindowsShopBuy.SetActive(true);
                        ShopBuyBar.fillAmount = 0;
                        ShopBuy_Tween.ResetToBeginning();
                        StartCoroutine(FillBar(ShopBuyBar));
                    }
                    lbl_ShopBuyNow.text = LanguageModel.Instance.getText("_BUY_NOW_");
                    ShopCost_Gold.SetActive(true);
                    lbl_ShopCost.gameObject.SetActive(true);
                }
                else if (GameState.currTank != currItem)
                {
                    lbl_ShopBuyNow.text = LanguageModel.Instance.getText("_EQUIP_");
                    ShopCost_Gold.SetActive(false);
                    lbl_ShopCost.gameObject.SetActive(false);
                    if (!WindowsShopBuy.activeSelf)
                    {
                        WindowsShopBuy.SetActive(true);
                        ShopBuyBar.fillAmount = 0;
                        ShopBuy_Tween.ResetToBeginning();
                        StartCoroutine(FillBar(ShopBuyBar));
                    }
                }
                else
                    WindowsShopBuy.SetActive(false);
                break;
            case tap_Bullet:
                CharacterModel.SetActive(false);
                BulletModel.SetActive(true);
                CameraModel.SetActive(true);
                ShopCost_Money.SetActive(false);
                // ListSkill is indexed here with the bullet list's length, so it must hold at
                // least as many entries as ListBullet.
                for (int i = 0; i < ListBullet.Length; i++)
                {
                    ListSkill[i].SetActive(false);
                    if (i == currItem)
                    {
                        ListBullet[i].SetActive(true);
                        ListBullet_Tween[i].ResetToBeginning();
                        ListBullet_Tween[i].Play();
                        lbl_ShopInfo_Name.text = ListBulletName[i];
                        lbl_ShopInfo_About.text = ListBulletAbout[i];
                        lbl_ShopInfo_Info.text = ListBulletInfo[i];
                        lbl_ShopCost.text = IAPController.BULLET_COST[i] + "";
                    }
                    else
                    {
                        ListBullet[i].SetActive(false);
                        ListBullet_Tween[i].enabled = false;
                        ListBullet_Tween[i].transform.localScale = Vector3.one;
                    }
                }

                // Bullets always show buy now with a gold cost; there is no owned or equipped
                // state on this tab.
                if (!WindowsShopBuy.activeSelf)
                {
                    WindowsShopBuy.SetActive(true);
                    ShopBuyBar.fillAmount = 0;
                    ShopBuy_Tween.ResetToBeginning();
                    StartCoroutine(FillBar(ShopBuyBar));
                }
                lbl_ShopBuyNow.text = LanguageModel.Instance.getText("_BUY_NOW_");
                ShopCost_Gold.SetActive(true);
                lbl_ShopCost.gameObject.SetActive(true);
                break;
            case tap_Gold:
                CameraModel.SetActive(false);
                ShopCost_Gold.SetActive(false);
                // Gold items have no 3D model, so the model camera is turned off and only the pack
                // tweens are played.
                for (int i = 0; i < ListGold_Tween.Length; i++)
                {
                    ListSkill[i].SetActive(false);
                    if (i == currItem)
                    {
                        ListGold_Tween[i].ResetToBeginning();
                        ListGold_Tween[i].Play();
                        lbl_ShopInfo_Name.text = ListGoldName[i];
                        lbl_ShopInfo_About.text = ListGoldAbout[i];
                        lbl_ShopInfo_Info.text = ListGoldInfo[i];
                        lbl_ShopCost.text = IAPController.GOLD_COST[i] + "";
                    }
                    else
                    {
                        ListGold_Tween[i].enabled = false;
                        ListGold_Tween[i].transform.localScale = Vector3.one;
                    }
                }
                // When AdMobHandler.isAds is 1, item 3 has no buy window; otherwise gold items
                // show a money cost.
                if (currItem == 3 && AdMobHandler.Instance.isAds == 1)
                {
                    WindowsShopBuy.SetActive(false);
                }
                else
                {
                    if (!WindowsShopBuy.activeSelf)
                    {
                        WindowsShopBuy.SetActive(true);
                        ShopBuyBar.fillAmount = 0;
                        ShopBuy_Tween.ResetToBeginning();
                        StartCoroutine(FillBar(ShopBuyBar));
                    }
                    lbl_ShopBuyNow.text = LanguageModel.Instance.getText("_BUY_NOW_");
                    ShopCost_Money.SetActive(true);
                    lbl_ShopCost.gameObject.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    public void btn_ShopBuy_Click()
    {
        // An owned tank is equipped and saved under currTank. The buy window closes so ShowModel's
        // equipped branch matches.
        if (currTap.Equals(tap_Character) && GameState.ListActivePlayer[currItem] == 1)
        {
            GameState.currTank = currItem;
            PlayerPrefs.SetInt("currTank", GameState.currTank);
            PlayerPrefs.Save();
            WindowsShopBuy.SetActive(false);
        }

        // The request goes to IAPController in every case, and ShowModel then redraws the labels
        // from the possibly changed GameState.
        IAPController.Instance.OnShopBuy(currShopType);
        ShowModel();
    }

    #endregion

    #region SpinBonusScene
    public void btn_SpinBonus_Click()
    {
        SwitchUI_Home(UI.SPIN);

        // Runs after the switch, so the countdown or the ready state is set while the panel flies
        // in.
        CheckTimeSpin();
    }

    void CheckTimeSpin()
    {
        // Time is measured in whole seconds since 1970 on the local clock by DTimeToUTime. The
        // same function writes lastSpinTimestamp, so the difference stays consistent.
        double _timernow = DTimeToUTime(DateTime.Now);
        // Example: with timer24h at 86400 and the last spin 3600 seconds ago, timeWait is 82800,
        // and CountTimeLeft shows 23 : 00 : 00.
        timeWait = (int)(GameState.timer24h + GameState.lastSpinTimestamp - _timernow);
        // A zero timestamp means no spin has been recorded, so the wheel is enabled whatever
        // timeWait is.
        if ((GameState.lastSpinTimestamp == 0) || (timeWait <= 0))
        {
            btn_Spin.enabled = true;
            lbl_SpinTimeLeftCount.text = "00";
            lbl_SpinTimeLeftCount.text += " : 00";
            lbl_SpinTimeLeftCount.text += " : 00";
        }
        else
        {
            btn_Spin.enabled = false;
            StartCoroutine(CountTimeLeft());
        }
    }

    public void btn_Spin_Click()
    {
        isStopSpin = false;
        SpinBackButton.SetActive(false);
        // The drawn top speed varies the total angle turned. The spin lasts the same time whatever
        // speed is drawn, since the slowdown takes 150 steps.
        maxrSpeed = UnityEngine.Random.Range(20f, 40f);
        rSpeed = maxrSpeed;
        timeSpin = 0;
        // Two seconds at full speed before FixedUpdate starts slowing the wheel.
        timeStopSpin = 2;
        isSpin = true;
        btn_Spin.enabled = false;
        double _timenow = DTimeToUTime(DateTime.Now);
        // The countdown starts from a full wait at once, without reading the clock again.
        timeWait = (int)GameState.timer24h;
        GameState.lastSpinTimestamp = _timenow;
        // Stored with PlayerPrefs.SetInt, so the seconds value is truncated to an int on save.
        PlayerPrefs.SetInt("lastSpinTimestamp", (int)GameState.lastSpinTimestamp);
        PlayerPrefs.Save();
        StartCoroutine(CountTimeLeft());
    }

    DateTime UTimeToDTime(double timestamp)
    {
        // Inverse of DTimeToUTime: adds a seconds count to the same 1970 base.
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return epoch.AddSeconds(timestamp);
    }

    double DTimeToUTime(DateTime date)
    {
        DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        // The result is floored to whole seconds, so values compare evenly with the int copy kept
        // in PlayerPrefs.
        return Math.Floor((date - epoch).TotalSeconds);
    }

    public void OnSpinBonus()
    {
        // eulerAngles gives z between 0 and 360, and the wheel is turned only around z in
        // FixedUpdate.
        float x = SpinWheel.rotation.eulerAngles.z;
        Debug.Log("OnSpinBonus : " + x);
        int give = 0;
        // The angle is split into eight 45-degree sectors, and sector 0 wraps around zero (above
        // 340 or up to 25). Example: a resting angle of 100 falls in (70, 115], so give is 2 and
        // 10 rocket ammo is added.
        if (((x > -20) && (x <= 25)) || (x > 340))
        {
            Debug.Log("Qua 0");
            GameState.currAmmoRay3 += 10;
            PlayerPrefs.SetInt("currAmmoRay3", GameState.currAmmoRay3);
            PlayerPrefs.Save();
            give = 0;
        }
        else if ((x > 25) && (x <= 70))
        {
            Debug.Log("Qua 1");
            GameState.coin += 50;
            PlayerPrefs.SetInt("coin", GameState.coin);
            PlayerPrefs.Save();
            give = 1;
            this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
        }
        else if ((x > 70) && (x <= 115))
        {
            Debug.Log("Qua 2");
            GameState.currAmmoRocket += 10;
            PlayerPrefs.SetInt("currAmmoRocket", GameState.currAmmoRocket);
            PlayerPrefs.Save();
            give = 2;
        }
        else if ((x > 115) && (x <= 160))
        {
            // Sectors 3 and 5 change no saved state in this method; they only select the pack and
            // the texts shown.
            Debug.Log("Qua 3");
            give = 3;
        }
        else if ((x > 160) && (x <= 205))
        {
            Debug.Log("Qua 4");
            GameState.coin += 200;
            PlayerPrefs.SetInt("coin", GameState.coin);
            PlayerPrefs.Save();
            give = 4;
            this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
        }
        else if ((x > 205) && (x <= 250))
        {
            Debug.Log("Qua 5");
            give = 5;
        }
        else if ((x > 250) && (x <= 295))
        {
            Debug.Log("Qua 6");
            GameState.currAmmoArtillery += 10;
            PlayerPrefs.SetInt("currAmmoArtillery", GameState.currAmmoArtillery);
            PlayerPrefs.Save();
            give = 6;
        }
        else if ((x > 295) && (x <= 340))
        {
            Debug.Log("Qua 7");
            GameState.coin += 100;
            PlayerPrefs.SetInt("coin", GameState.coin);
            PlayerPrefs.Save();
            give = 7;
            this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
        }

        // give indexes ListGiveName, ListGiveInfo, ListGivePack and ListGiveIcon, so each needs
        // eight entries.
        SpinLabelFlyUp(give);
        ListGivePack[give].ResetToBeginning();
        ListGivePack[give].PlayForward();
        StartCoroutine(ShowGivePack(give));
    }

    IEnumerator ShowSpinResult()
    {
        yield return new WaitForSeconds(0.5f);
    }

    public void btn_CloseSpin_Click()
    {
        // Ignored while the wheel turns, so a reward cannot be decided after the panel has left.
        if (!isSpin)
        {
            StartCoroutine(Delay4SpinWindowsFlyOut());
            Instance.StopCoroutine("CountTimeLeft");
            btn_Spin.enabled = false;
        }
    }

    #endregion

    #endregion

    #region Background
    public IEnumerator ChangeEnvi(float timer)
    {
        // Each call waits the given seconds, moves to the next background (0, 1, 2, 3, then 0
        // again) and sets isChangeEnvi so that Update fades it in.
        yield return new WaitForSeconds(timer);
        currEnvi++;
        if (currEnvi == 4)
            currEnvi = 0;
        isChangeEnvi = true;
        // The chain stops rescheduling once another scene is current; OnStopGame starts it again.
        if (GameState.currSceen == "1.Home")
            StartCoroutine(ChangeEnvi(4));
        ChangeWeather(currEnvi);
    }

    void ChangeWeather(int num)
    {
        Rain.SetActive(false);
        Fog.SetActive(false);
        // Random.Range with ints excludes the top, so ran is 0 to 99, and values below 70 give
        // weather on 70 percent of changes.
        int ran = UnityEngine.Random.Range(0, 100);
        bool isHasWeather = false;
        if (ran < 70)
            isHasWeather = true;
        switch (num)
        {
            case 0:
                Fog.SetActive(isHasWeather);
                break;
            case 1:
                Rain.SetActive(isHasWeather);
                break;
            case 2:
                break;
            case 3:
                break;
            default:
                break;
        }
    }
    #endregion

    #region Async Task
    IEnumerator TitleTwinkling(float time)
    {
        yield return new WaitForSeconds(time);
        // Random.Range(1, 100) gives 1 to 99, so 49 even values blink the title and wait the full
        // delay, while 50 odd values skip the blink and retry after half of it.
        int ran = UnityEngine.Random.Range(1, 100) % 2;
        if (ran == 0)
        {
            titleTweenAlpha.PlayForward();
            time = timeTwinklingTitle;
        }
        else
        {
            time = timeTwinklingTitle / 2;
        }
        // Each call starts the next one, so the loop runs until StopAllCoroutines is called.
        StartCoroutine(TitleTwinkling(time));

    }

    IEnumerator HomeWindowsFlyIn()
    {
        // Clicks stay blocked until the play dock, the last mover started, finishes its tween.
        UIButton.canClick = false;
        // Waiting one frame lets the fly-out started by ClearUI_Home begin first, so these moves
        // take over the same transforms.
        yield return new WaitForEndOfFrame();
        flyin = true;
        TitleWindow.DOMove(_titleInPoint.position, time2FlyWindows);
        Leaderboard_AchieBar.DOMove(_leaderboard_achie_InPoint.position, time2FlyWindows);
        Setting_ShopBar.DOMove(_setting_shop_InPoint.position, time2FlyWindows);
        BottomBar.DOMove(_bottomBar_InPoint.position, time2FlyWindows);
        PlayDock.DOMove(_playDock_InPoint.position, time2FlyWindows).
            OnComplete(() => { UIButton.canClick = true; });
        Play_Button.SetActive(true);
        playTweenAlpha.PlayForward();
    }

    private void HomeWindowsFlyOut()
    {
        // flyin is cleared before DelayFlyPlayDock starts; a fly-in that begins during its delay
        // sets flyin again and keeps the dock in.
        flyin = false;
        UIButton.canClick = false;      //Reset button clickable
        // The dock leaves a third of the fly time after the other bars, so it moves out last.
        StartCoroutine(DelayFlyPlayDock());
        TitleWindow.DOMove(_titleOutPoint.position, time2FlyWindows);
        Leaderboard_AchieBar.DOMove(_leaderboard_achie_OutPoint.position, time2FlyWindows);
        Setting_ShopBar.DOMove(_setting_shop_OutPoint.position, time2FlyWindows);
        // The bottom bar's tween hides the Play button and allows clicks again; the delayed dock
        // move does not wait for this.
        BottomBar.DOMove(_bottomBar_OutPoint.position, time2FlyWindows).
            OnComplete(() =>
            {
                Play_Button.SetActive(false);
                UIButton.canClick = true;
            });
        playTweenAlpha.PlayReverse();
    }

    IEnumerator DelayFlyPlayDock()
    {
        // With the default 0.5-second fly time this is about 0.17 seconds.
        yield return new WaitForSeconds(time2FlyWindows / 3);
        if(!flyin)
            PlayDock.DOMove(_playDock_OutPoint.position, time2FlyWindows);
    }
    private void ShopWindowsFlyIn()
    {
        UIButton.canClick = false;      //Reset button clickable
        ShopBack_Button.SetActive(true);
        // The buy window starts empty; ShowModel, called right after through SwitchUI_Shop,
        // decides whether it stays visible.
        WindowsShopBuy.SetActive(true);
        ShopBuyBar.fillAmount = 0;
        ShopInfo_Bar.DOMove(ShopInfo_InPoint.position, time2FlyWindows);
        // The shop camera comes on only after the table has arrived, so the 3D model appears once
        // its panel is in place.
        ShopTable_Bar.DOMove(ShopTable_InPoint.position, time2FlyWindows).
            OnComplete(() => { Shop_Camera.SetActive(true); UIButton.canClick = true; });
    }

    private void ShopWindowsFlyOut()
    {
        UIButton.canClick = false;      //Reset button clickable
        ShopBack_Button.SetActive(false);
        // The model camera is turned off at once, before the bars finish leaving.
        Shop_Camera.SetActive(false);
        WindowsShopBuy.SetActive(false);
        ShopInfo_Bar.DOMove(ShopInfo_OutPoint.position, time2FlyWindows);
        ShopTable_Bar.DOMove(ShopTable_OutPoint.position, time2FlyWindows).
            OnComplete(() => { UIButton.canClick = true; });
    }

    IEnumerator FillBar(UITexture bar)
    {
        // One step is taken per frame, and a new coroutine is started for the next step.
        yield return new WaitForEndOfFrame();
        // Fills at two units a second, so the bar is full in about half a second. At 60 fps each
        // frame adds about 0.033, which is about 30 frames.
        bar.fillAmount += 2 * Time.deltaTime;
        if (bar.fillAmount >= 1)
        {
            bar.fillAmount = 1;
            ShopBuy_Tween.PlayForward();
        }
        else
        {
            // ShopBuy_Tween plays only once the bar has been clamped at full.
            StartCoroutine(FillBar(bar));
        }
    }

    #region Spin
    void SpinWindowsFlyIn()
    {
        UIButton.canClick = false;      //Reset button clickable
        SpinBackButton.SetActive(true);
        // The result label bar starts at its lower point, and SpinLabelFlyUp later moves it up.
        SpinLabel_Bar.position = SpinLabel_DownPoint.position;
        SpinInfo_Bar.DOMove(SpinInfo_InPoint.position, time2FlyWindows).
            OnComplete(() => { UIButton.canClick = true; });
        // The wheel's scale tween restarts from zero. EventDelegate.Set replaces any earlier
        // finish callback, so the end scale is set to exactly one.
        SpinCircle_Tween.value = Vector3.zero;
        EventDelegate.Set(SpinCircle_Tween.onFinished, SpinCircleScale2One);
        SpinCircle_Tween.PlayForward();
    }

    void SpinWindowsFlyOut()
    {
        UIButton.canClick = false;      //Reset button clickable
        lbl_SpinGiveInfo.text = string.Empty;
        SpinYouGot.SetActive(false);
        lbl_SpinGiveName.text = string.Empty;
        SpinBackButton.SetActive(false);
        SpinInfo_Bar.DOMove(SpinInfo_OutPoint.position, time2FlyWindows).
            OnComplete(() => { UIButton.canClick = true; });
        SpinCircle_Tween.PlayReverse();
        // The finish callback is replaced here so the reversed tween leaves the wheel at exactly
        // zero scale.
        EventDelegate.Set(SpinCircle_Tween.onFinished, SpinCircleScale2Zero);
    }

    IEnumerator Delay4SpinWindowsFlyIn()
    {
        UIButton.canClick = false;      //Reset button clickable
        // Half the fly time, so the home panels are already moving out before the spin panel
        // enters.
        yield return new WaitForSeconds(time2FlyWindows / 2);
        SpinWindowsFlyIn();
    }

    IEnumerator Delay4SpinWindowsFlyOut()
    {
        UIButton.canClick = false;      //Reset button clickable
        SpinWindowsFlyOut();
        // The home panel is switched back in only after the spin panel has had a full fly time to
        // leave.
        yield return new WaitForSeconds(time2FlyWindows);
        SwitchUI_Home(UI.HOME);
        Instance.StopCoroutine("CountTimeLeft");
    }

    void SpinLabelFlyUp(int give)
    {
        // The reward name and text are filled in only when the label bar arrives, so they appear
        // with it rather than during the move.
        SpinLabel_Bar.DOMove(SpinLabel_UpPnoint.position, time2FlyWindows).
            OnComplete(() => { lbl_SpinGiveName.text = ListGiveName[give]; lbl_SpinGiveName.gameObject.SetActive(true); SpinYouGot.SetActive(true); ShowGiveInfo(ListGiveInfo[give]); });
    }

    void SpinCircleScale2One()
    {
        SpinCircle_Tween.transform.localScale = Vector3.one;
    }

    void SpinCircleScale2Zero()
    {
        SpinCircle_Tween.transform.localScale = Vector3.zero;
    }

    void ShowGiveInfo(string GiveInfo)
    {
        // Splits on single spaces. A word that is the two characters backslash and n becomes a
        // line break. Example: "Get 50 \n coins" becomes "Get 50 ", a newline, then "coins ".
        string[] words = GiveInfo.Split(' ');
        foreach (string word in words)
        {
            // Text is appended to the label, which SpinWindowsFlyOut clears, so each reward starts
            // from an empty label only after the panel has closed.
            if (word.Equals("\\n"))
            {
                lbl_SpinGiveInfo.text += "\n";
            }
            else
            {
                lbl_SpinGiveInfo.text += word + " ";
            }
        }
        lbl_SpinGiveInfo.gameObject.SetActive(true);
        SpinBackButton.SetActive(true);
    }

    IEnumerator CountTimeLeft()
    {
        // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01 : 02 : 05.
        int hour = timeWait / 3600;
        int minute = (timeWait % 3600) / 60;
        int second = timeWait % 60;

        // Each part is padded to two digits; hours of 10 or more are printed as they are.
        if (hour >= 10)
            lbl_SpinTimeLeftCount.text = hour + "";
        else
            lbl_SpinTimeLeftCount.text = "0" + hour;

        if (minute >= 10)
            lbl_SpinTimeLeftCount.text += " : " + minute;
        else
            lbl_SpinTimeLeftCount.text += " : 0" + minute;

        if (second >= 10)
            lbl_SpinTimeLeftCount.text += " : " + second;
        else
            lbl_SpinTimeLeftCount.text += " : 0" + second;

        // The label updates once a second, and the wait is recomputed from the clock so time spent
        // away from this loop is accounted for.
        yield return new WaitForSeconds(1);

        double _timernow = DTimeToUTime(DateTime.Now);
        timeWait = (int)(GameState.timer24h + GameState.lastSpinTimestamp - _timernow);

        // The loop continues through a wait of zero and stops once it turns negative. The label
        // keeps the last value shown until CheckTimeSpin runs again.
        if (timeWait >= 0)
            StartCoroutine(CountTimeLeft());
    }

    IEnumerator ShowGivePack(int give)
    {
        ListGivePack[give].ResetToBeginning();
        ListGivePack[give].PlayForward();
        yield return new WaitForSeconds(time2FlyWindows / 2);
        // Raises the reward icon five depth levels for twice the fly time so that it draws above
        // neighbouring icons, then puts it back.
        ListGiveIcon[give].depth += 5;
        yield return new WaitForSeconds(2 * time2FlyWindows);
        ListGiveIcon[give].depth -= 5;
    }

    public void On_Message_Click()
    {
        // Only hides the panel; the message tween and typewriter are reset by the next
        // OnShowMessage call.
        ShopMessage.SetActive(false);
    }
    #endregion
    #endregion
}
