/*
 * Drives the in-match interface. Gameplay events arrive through the event system (enemy deaths, HP
 * and coin changes, ammo, new waves, player death) and are shown on NGUI labels, fill bars and
 * button colliders, while the button handlers post events back out. At most one of the play
 * controls, pause or game-over panels is up at a time: SwitchUI_Play slides the current one out
 * with DOTween, slides the requested one in, and keeps UIButton.canClick false until the incoming
 * tween ends. Most shared data (coins, ammo, energy, wave, records) lives in GameState static
 * fields. Update handles taps on the 3D scene and animates the kill progress bar through two
 * flags.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Script điều khiển các sự kiện trên UI ngoài giao diện
/// </summary>
public class PlayHandler : MonoBehaviour {
    /// <summary>
    /// Giao diện hiện tại
    /// </summary>
    UI _currUI = UI.HOME;


    /// <summary>
    /// Thời gian bay window
    /// </summary>
    public const float time2FlyWindows = 0.5f;

    const float changePecentSpeed = 0.005f;

    public Camera Camera3d;

    /// <summary>
    /// Price of a respawn for this run. It is reset to GameState.revivalCoin in Start, Home and
    /// Replay and doubled at each game over, so with a base of 10 the first game over shows -20 and
    /// a second one in the same run shows -40.
    /// </summary>
    int revivalCoin = GameState.revivalCoin;

    [Header("UI_PLAY")]
    /// <summary>
    /// Window chứa giao diện trong trong trận
    /// </summary>
    public GameObject UI_Play;

    [Header("GAMEOVER")]
    /// <summary>
    /// Window giao diện GameOver
    /// </summary>
    public GameObject GameOverWindow;
    /// <summary>
    /// Label Score
    /// </summary>
    public UILabel lbl_Score;
    /// <summary>
    /// Thanh hồi skill player
    /// </summary>
    public UITexture spr_ButtonActiveSkill;


    /// <summary>
    /// The game-over title and table bars slide between their In and Out points; the pause bars
    /// below work the same way.
    /// </summary>
    public Transform GameOverTitle_Bar;
    public Transform GameOverTable_Bar;
    public Transform GameOverTitle_InPoint;
    public Transform GameOverTitle_OutPoint;
    public Transform GameOverTable_InPoint;
    public Transform GameOverTable_OutPoint;
    /// <summary>
    /// Max Score
    /// </summary>
    public UILabel lbl_Highest_Score_Number;
    /// <summary>
    /// Max wave
    /// </summary>
    public UILabel lbl_Highest_Wave_Number;
    /// <summary>
    /// New Score
    /// </summary>
    public UILabel lbl_NewScore;
    /// <summary>
    /// New wave
    /// </summary>
    public UILabel lbl_NewWay;
    public TweenAlpha NewRecord_Tween;
    /// <summary>
    /// Set in OnGameOver when a wave or score record is beaten, and read by GameOverWindowsFlyIn to
    /// play NewRecord_Tween.
    /// </summary>
    bool isBestScore;
    /// <summary>
    /// Label Score Revival
    /// </summary>
    public UILabel lbl_RevivalCoin;


    [Header("PAUSE_WINDOWS")]
    public Transform PauseTitle_Bar;
    public Transform PauseTable_Bar;
    public Transform PauseTitle_InPoint;
    public Transform PauseTitle_OutPoint;
    public Transform PauseTable_InPoint;
    public Transform PauseTable_OutPoint;

    [Header("WAVE")]
    /// <summary>
    /// Số hiệu wave vừa qua
    /// </summary>
    public UILabel lbl_WaveNumber;
    /// <summary>
    /// Số lượng enemy hiện có
    /// </summary>
    public UILabel lbl_currentEnemy;
    /// <summary>
    /// Số lượng enemy cần hạ gục
    /// </summary>
    public UILabel lbl_maxEnemy;
    /// <summary>
    /// Thông báo bắt đầu trận đánh
    /// </summary>
    public UILabel lbl_MessageNewWave;

    [Header("PLAYER_UI")]
    /// <summary>
    /// Thanh máu player
    /// </summary>
    public UITexture Player_HP;
    /// <summary>
    /// Số coin player có
    /// </summary>
    public UILabel lbl_Coin;
    /// <summary>
    /// Progress giết enemy
    /// </summary>
    public UITexture Kill_Progress;
    public BoxCollider Skill_Collision;
    public BoxCollider Ray3Bullet_Collision;
    public BoxCollider ArtilleryBullet_Collision;
    public BoxCollider RocketBullet_Collision;
    public UITexture Skill_Glow;
    public UITexture Ray3Bullet_Glow;
    public UITexture ArtilleryBullet_Glow;
    public UITexture RocketBullet_Glow;
    public UILabel lbl_BulletRay3;
    public UILabel lbl_BulletArtillery;
    public UILabel lbl_BulletRocket;
    public Transform PlayerUI;
    /// <summary>
    /// Nút Pause
    /// </summary>
    public GameObject btn_Pause;
    public GameObject UI_LableInfo;

    [Header("PLAYER_CONTROL")]
    /// <summary>
    /// Window buttons điều khiển player
    /// </summary>
    public Transform PlayControl_Window;
    public Transform Ray3Bullet_Label;
    public Transform ArtilleryBullet_Label;
    public Transform RocketBullet_Label;
    bool flyin = false;
    Tween windowTween;

    public Transform BulletButton_Bar;
    public Transform SkillButton_Bar;
    public Transform SkillIcon;
    public Transform Bullet_InPoint;
    public Transform Bullet_OutPoint;
    public Transform Skill_InPoint;
    public Transform Skill_OutPoint;

    /// <summary>
    /// Max HP của player
    /// </summary>
    float maxHP;
    /// <summary>
    /// Số điểm đã đạt được
    /// </summary>
    int score;
    /// <summary>
    /// Số quái đã giết
    /// </summary>
    int countEnemy;
    /// <summary>
    /// Phần trăm % max
    /// </summary>
    float currpercent;
    /// <summary>
    /// Có cập nhật thanh bar lên không
    /// </summary>
    bool isUpdateKillProgress;
    /// <summary>
    /// Có cập nhật thanh bar xuống
    /// </summary>
    bool isUpdateKillProgressDown;


    void Start()
    {
        LoadSetting();

        // SwitchUI_Play does nothing unless currSceen is "2.Play", so this must be set before the
        // intro coroutine switches to the play panel.
        GameState.currSceen = "2.Play";

        RegisterEventListener();

        CacheComponents();

        // Pausing sets timeScale to 0, and the intro coroutine waits with WaitForSeconds, which
        // uses scaled time and would never finish at 0.
        Time.timeScale = 1;

        StartCoroutine(DeleyBeforLoadScene());

        lbl_Coin.text = GameState.coin.ToString();

        lbl_Score.text = "0";

        // Energy starts empty, so ChangeEnegy below draws an empty skill bar and disables the
        // skill button's collider.
        GameState.currEnegy = 0;

        revivalCoin = GameState.revivalCoin;

        LoadTanksBullet();

        ChangeEnegy();

        Kill_Progress.fillAmount = 0;
    }

    void RegisterEventListener()
    {
        // The casts set the payload types: ON_ENEMY_DEAD carries an int of score points, and spawn
        // and HP events carry floats. ON_PLAYER_RESPAWN has two handlers: one brings back the play
        // panel, the other refreshes the coin label after btn_Respawn_Click spends coins. Both an
        // escaping enemy and player death end the game.
        this.RegisterListener(EVENT_ID.ON_ENEMY_DEAD, (sender, param) => OnEnemyDead((int)param));
        this.RegisterListener(EVENT_ID.ON_ENEMY_ESCAPE, (sender, param) => OnGameOver());
        this.RegisterListener(EVENT_ID.ON_PLAYER_DEAD, (sender, param) => OnGameOver());
        this.RegisterListener(EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) => OnPlayerRespawn());
        this.RegisterListener(EVENT_ID.ON_PLAYER_SPAWN, (sender, param) => OnPlayerSpawn((float)param));
        this.RegisterListener(EVENT_ID.ON_PLAYER_CHANGE_HP, (sender, param) => OnPlayerGetHit((float)param));
        this.RegisterListener(EVENT_ID.ON_UPDATE_COIN, (sender, param) => OnUpdateCoin());
        this.RegisterListener(EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) => OnUpdateCoin());
        this.RegisterListener(EVENT_ID.ON_PLAYER_UPDATE_BULLET_RAY3, (sender, param) => OnPlayerGetBulletRay3());
        this.RegisterListener(EVENT_ID.ON_PLAYER_UPDATE_BULLET_ARTILLERY, (sender, param) => OnPlayerGetBulletArtillery());
        this.RegisterListener(EVENT_ID.ON_PLAYER_UPDATE_BULLET_ROCKET, (sender, param) => OnPlayerGetBulletRocket());
        this.RegisterListener(EVENT_ID.ON_NEW_WAVE, (sender, param) => OnNewWave());
        this.RegisterListener(EVENT_ID.ON_CLOSE_SETTINGS, (sender, param) => SwitchUI_Play(UI.PAUSE));
    }
    /// <summary>
    /// Pairs each event with the same handler as RegisterEventListener. It is called from
    /// btn_Home_Click before the play scene is unloaded.
    /// </summary>
    void RemoveEventListener()
    {
        this.RemoveListener(EVENT_ID.ON_ENEMY_DEAD, (sender, param) => OnEnemyDead((int)param));
        this.RemoveListener(EVENT_ID.ON_ENEMY_ESCAPE, (sender, param) => OnGameOver());
        this.RemoveListener(EVENT_ID.ON_PLAYER_DEAD, (sender, param) => OnGameOver());
        this.RemoveListener(EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) => OnPlayerRespawn());
        this.RemoveListener(EVENT_ID.ON_PLAYER_SPAWN, (sender, param) => OnPlayerSpawn((float)param));
        this.RemoveListener(EVENT_ID.ON_PLAYER_CHANGE_HP, (sender, param) => OnPlayerGetHit((float)param));
        this.RemoveListener(EVENT_ID.ON_UPDATE_COIN, (sender, param) => OnUpdateCoin());
        this.RemoveListener(EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) => OnUpdateCoin());
        this.RemoveListener(EVENT_ID.ON_PLAYER_UPDATE_BULLET_RAY3, (sender, param) => OnPlayerGetBulletRay3());
        this.RemoveListener(EVENT_ID.ON_PLAYER_UPDATE_BULLET_ARTILLERY, (sender, param) => OnPlayerGetBulletArtillery());
        this.RemoveListener(EVENT_ID.ON_PLAYER_UPDATE_BULLET_ROCKET, (sender, param) => OnPlayerGetBulletRocket());
        this.RemoveListener(EVENT_ID.ON_NEW_WAVE, (sender, param) => OnNewWave());
        this.RemoveListener(EVENT_ID.ON_CLOSE_SETTINGS, (sender, param) => SwitchUI_Play(UI.PAUSE));
    }
    /// <summary>
    /// Lưu trữ các component đã load
    /// </summary>
    void CacheComponents()
    {
        // Replaces any inspector value with the camera tagged MainCamera; Update raycasts through
        // it.
        Camera3d = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // Must be cached before the first ON_NEW_WAVE, because ChangeWaveCount plays this tween.
        Ani_MessageNewWave = lbl_MessageNewWave.GetComponent<TweenAlpha>();
    }

    /// <summary>
    /// Lưu max hp của player khi spawn 
    /// </summary>
    /// <param name="hp"></param>
    protected void OnPlayerSpawn(float hp)
    {
        // Kept as the divisor for the HP bar, so the spawn event must come before any HP change.
        maxHP = hp;
    }
    protected void OnPlayerRespawn()
    {
        SwitchUI_Play(UI.PLAY);
    }
    /// <summary>
    /// Update thanh máu của player khi player bị dame
    /// </summary>
    /// <param name="hp">máu hiện có của player</param>
    protected void OnPlayerGetHit(float hp)
    {
        // For example, 50 HP left of a 200 max gives a fill of 0.25.
        Player_HP.fillAmount = hp / maxHP;
    }

    protected void OnUpdateCoin()
    {
        lbl_Coin.text = GameState.coin.ToString();
    }


    protected void OnPlayerGetBulletRay3()
    {
        // Each ammo handler reads its count from GameState. Glow and collider are on only when the
        // count is above 0, so an empty weapon button stops receiving NGUI clicks.
        lbl_BulletRay3.text = GameState.currAmmoRay3.ToString();
        Ray3Bullet_Glow.enabled = GameState.currAmmoRay3 > 0;
        Ray3Bullet_Collision.enabled = GameState.currAmmoRay3 > 0;
    }
    protected void OnPlayerGetBulletArtillery()
    {
        lbl_BulletArtillery.text = GameState.currAmmoArtillery.ToString();
        ArtilleryBullet_Glow.enabled = GameState.currAmmoArtillery > 0;
        ArtilleryBullet_Collision.enabled = GameState.currAmmoArtillery > 0;
    }
    protected void OnPlayerGetBulletRocket()
    {
        lbl_BulletRocket.text = GameState.currAmmoRocket.ToString();
        RocketBullet_Glow.enabled = GameState.currAmmoRocket > 0;
        RocketBullet_Collision.enabled = GameState.currAmmoRocket > 0;
    }
    protected void OnUIUpdateNormalBullet(int num)
    {
    }
    /// <summary>
    /// Update số enemy giết được khi có sự kiện enemy đã chết
    /// </summary>
    protected void OnEnemyDead(int num)
    {
        // Score first, then the kill count, which may post ON_END_WAVE, then the energy bar is
        // redrawn from GameState.currEnegy. This class resets that value but never raises it.
        ChangeScore(num);
        ChangeEnemyCount();
        ChangeEnegy();
    }
    /// <summary>
    /// Hiển thị pannel gameover
    /// </summary>
    void OnGameOver()
    {
        // Wave and score are checked separately, so both records can be saved in one game over.
        // The comparisons are strict, so tying a record does not count as a new best.
        isBestScore = false;
        if (GameState.highestWave < GameState.currWave)
        {
            isBestScore = true;
            GameState.highestWave = GameState.currWave;
            PlayerPrefs.SetInt("highestWave", GameState.highestWave);
        }
        if (GameState.highestScore < score)
        {
            isBestScore = true;
            GameState.highestScore = score;
            PlayerPrefs.SetInt("highestScore", GameState.highestScore);
        }
        SwitchUI_Play(UI.GAMEOVER);

        lbl_Highest_Score_Number.text = "" + GameState.highestScore;
        lbl_Highest_Wave_Number.text = "" + GameState.highestWave;

        // Doubles the respawn price before it is shown.
        revivalCoin *= 2;

        lbl_RevivalCoin.text = "-" + revivalCoin;

        AdMobHandler.Instance.OnShowInterstitial();
    }

    /// <summary>
    /// Update wave mới 
    /// Load tiến độ mới cho enemy
    /// </summary>
    protected void OnNewWave()
    {
        // The labels update one frame late: ChangeWaveCount yields to the end of the frame before
        // reading the wave number and enemy quota.
        StartCoroutine(ChangeWaveCount());
    }

    /// <summary>
    /// Load controller player
    /// </summary>
    void LoadSetting()
    {
        Vector3 angle = Vector3.zero;
        // Control setting 0 keeps the layout as built; any other value mirrors it with a
        // 180-degree turn about y. Resume calls this again, so a change made in settings takes
        // effect.
        if (GameState.control == 0)
        {
            angle.y = 0;
        }
        else
        {
            angle.y = 180;
        }
        PlayControl_Window.localEulerAngles= angle;
        Ray3Bullet_Label.localEulerAngles = angle;
        ArtilleryBullet_Label.localEulerAngles = angle;
        RocketBullet_Label.localEulerAngles = angle;
        TutorialUI.localEulerAngles = angle;
        TutorialShot_Label.localEulerAngles = angle;
        TutorialBullet_Label.localEulerAngles = angle;
        TutorialSkill_Label.localEulerAngles = angle;

    }
    /// <summary>
    /// Update score
    /// </summary>
    /// <param name="num">điểm sẽ update thêm</param>
    void ChangeScore(int num)
    {
        // A negative num lowers the score; Replay passes -score to bring it back to 0.
        score += num;
        lbl_Score.text = score.ToString();
    }
    /// <summary>
    /// Tăng số lượng enemy đã hạ sát và update value cho progress 
    /// Khi đạt 100% thì kết thúc wave
    /// </summary>
    void ChangeEnemyCount()
    {
        countEnemy++;
        isUpdateKillProgress = true;
        // The float cast avoids integer division: 3 kills of 10 gives 0.3, and Update animates the
        // bar up to that value.
        currpercent = (float)countEnemy / GameState.maxEnemy;
        lbl_currentEnemy.text = countEnemy.ToString();
        // Every kill at or past the quota posts ON_END_WAVE.
        if (countEnemy >= GameState.maxEnemy)
        {
            this.PostEvent(EVENT_ID.ON_END_WAVE);
        }
    }

    /// <summary>
    /// Reset số lượng enemy đã hạ sát
    /// Update số hiệu wave và số lượng enemy
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeWaveCount()
    {
        yield return new WaitForEndOfFrame();
        countEnemy = 0;
        // A target of 1 makes Update fill the bar to full and then drain it to 0, marking the
        // change of wave.
        currpercent = 1;
        isUpdateKillProgress = true;
        lbl_currentEnemy.text = countEnemy.ToString();
        lbl_WaveNumber.text = GameState.currWave.ToString();
        lbl_maxEnemy.text = GameState.maxEnemy.ToString();
        lbl_MessageNewWave.text = LanguageModel.Instance.getText("_WAVE_") + " " + GameState.currWave.ToString();
        Ani_MessageNewWave.ResetToBeginning();
        Ani_MessageNewWave.Play();
    }

    void LoadTanksBullet()
    {
        // Hides every tank icon, then shows the child whose index is GameState.currTank, so the
        // child order must match the tank indices.
        foreach (Transform icon in SkillIcon)
        {
            icon.gameObject.SetActive(false);
        }
        SkillIcon.GetChild(GameState.currTank).gameObject.SetActive(true);
        OnPlayerGetBulletRay3();
        OnPlayerGetBulletArtillery();
        OnPlayerGetBulletRocket();
    }
    void ChangeEnegy()
    {
        // For example, 30 of 60 energy gives 0.5 with glow and collider off; at 60 of 60 the skill
        // button lights up and becomes clickable.
        float percent = (float)GameState.currEnegy / GameState.maxEnegy;
        spr_ButtonActiveSkill.fillAmount = percent;
        Skill_Glow.enabled = percent >= 1;
        Skill_Collision.enabled= percent >= 1;
    }

    #region BUTTONS HANDLER
    /// <summary>
    /// Xóa giao diện player
    /// </summary>
    void ClearUI_Play()
    {
        // Slides out only the panel in _currUI; NONE and HOME need no slide. Leaving game over
        // also hides the banner.
        switch (_currUI)
        {
            case UI.PLAY:
                PlayControlWindowsFlyOut();
                break;
            case UI.PAUSE:
                PauseWindowsFlyOut();
                break;
            case UI.GAMEOVER:
                GameOverWindowsFlyOut();
                AdMobHandler.Instance.OnHideBanner();
                break;
        }
    }
    /// <summary>
    /// Điều khiển giao diện trong trận
    /// </summary>
    /// <param name="ui">giao diện</param>
    void SwitchUI_Play(UI ui)
    {
        if (GameState.currSceen != "2.Play")
            return;
        // Runs before _currUI is reassigned, so the panel slid out is the old one.
        ClearUI_Play();
        _currUI = ui;
        switch (ui)
        {
            case UI.PLAY:
                PlayControlWindowsFlyIn();
                AdMobHandler.Instance.OnHideBanner();
                break;
            case UI.PAUSE:
                PauseWindowsFlyIn();
                AdMobHandler.Instance.OnShowBanner();
                break;
            case UI.GAMEOVER:
                GameOverWindowsFlyIn();
                AdMobHandler.Instance.OnShowBanner();
                // Posted after the game-over panel starts sliding in.
                this.PostEvent(EVENT_ID.ON_OVER_GAME);
                break;
        }
    }
    public void btn_Shot_Click()
    {
        this.PostEvent(EVENT_ID.ON_PLAYER_SHOOT);
    }
    public void btn_ShotRay3_Click()
    {
        this.PostEvent(EVENT_ID.ON_PLAYER_SHOOT_RAY3);
    }
    public void btn_ShotArtillery_Click()
    {
        Debug.Log("btn_ShotArtillery_Click");
        this.PostEvent(EVENT_ID.ON_PLAYER_SHOOT_ARTILLERY);
    }
    public void btn_ShotRocket_Click()
    {
        this.PostEvent(EVENT_ID.ON_PLAYER_SHOOT_ROCKET);
    }
    public void btn_ActiveSkill_Click()
    {
        // Fires only with full energy and no skill running. This class sets isUsingSkill to true
        // but never clears it.
        if (GameState.currEnegy >= GameState.maxEnegy && !GameState.isUsingSkill)
        {
            GameState.currEnegy = 0;
            ChangeEnegy();
            GameState.isUsingSkill = true;
            this.PostEvent(EVENT_ID.ON_PLAYER_ACTIVE_SKILL);
        }
    }
    public void btn_Respawn_Click()
    {
        // The price here is the doubled revivalCoin. The new coin total is saved before
        // ON_PLAYER_RESPAWN, which this class also handles to restore the play panel and coin
        // label.
        if (GameState.coin >= revivalCoin)
        {
            GameState.coin -= revivalCoin;
            PlayerPrefs.SetInt("coin", GameState.coin);
            PlayerPrefs.Save();
            this.PostEvent(EVENT_ID.ON_PLAYER_RESPAWN);
            AdMobHandler.Instance.OnHideBanner();
            GameState.currEnegy = 0;
            ChangeEnegy();
        }
        else
        {
            print("Not enought coin");
        }
    }
    public void btn_Pause_Click()
    {
        // Scaled time stops. The window tweens use SetUpdate(true), so the pause panel still
        // animates.
        Time.timeScale = 0;
        GameState.isPauseGame = true;
        this.PostEvent(EVENT_ID.ON_PAUSE_GAME);
        SwitchUI_Play(UI.PAUSE);
    }
    public void btn_Resume_Click()
    {
        Time.timeScale = 1;
        GameState.isPauseGame = false;
        this.PostEvent(EVENT_ID.ON_RESUME_GAME);
        LoadSetting();
        PlayControlWindowsFlyOut();
        SwitchUI_Play(UI.PLAY);
    }
    public void btn_Settings_Click()
    {
        // NONE slides the current panel out and shows none; closing settings posts
        // ON_CLOSE_SETTINGS, which brings back the pause panel through its listener.
        SwitchUI_Play(UI.NONE);
        this.PostEvent(EVENT_ID.ON_OPEN_SETTINGS);
    }

    public void btn_Home_Click()
    {
        // Resets the respawn price, tells other listeners the game stopped, drops this object's
        // listeners, then unloads scene index 2.
        revivalCoin = GameState.revivalCoin;
        this.PostEvent(EVENT_ID.ON_STOP_GAME);
        RemoveEventListener();
        SceneManager.UnloadScene(2);
    }
    public void btn_Replay_Click()
    {
        this.PostEvent(EVENT_ID.ON_REPLAY_GAME);
        SwitchUI_Play(UI.PLAY);
        // With currpercent 0 and the flag set, the first Update step raises the fill past 0 and
        // then clamps it back, so the kill bar snaps to empty.
        ChangeScore(-score);
        currpercent = 0;
        revivalCoin = GameState.revivalCoin;
        isUpdateKillProgress = true;
        GameState.currEnegy = 0;
        ChangeEnegy();
    }
    public void btn_ShareFB_Click()
    {
        FacebookHandler.Instance.OnShareScreenShot();
    }
    public void btn_WatchAds()
    {
        AdMobHandler.Instance.OnShowRewardVideo();
    }

    #endregion

    #region  UI WINDOW ACTION
    void PlayControlWindowsFlyIn()
    {
        // Clicks stay blocked until the skill bar's tween finishes; both bars share the same
        // duration.
        UIButton.canClick = false;

        btn_Pause.SetActive(true);
        UI_LableInfo.SetActive(true);

        // SetUpdate(true) runs the tween on unscaled time, so it still moves while timeScale is 0.
        BulletButton_Bar.DOMove(Bullet_InPoint.position, time2FlyWindows).SetUpdate(true);
        SkillButton_Bar.DOMove(Skill_InPoint.position, time2FlyWindows).SetUpdate(true).OnComplete(() => { UIButton.canClick = true; });
    }
    void PlayControlWindowsFlyOut()
    {
        UIButton.canClick = false;

        BulletButton_Bar.DOMove(Bullet_OutPoint.position, time2FlyWindows).SetUpdate(true);
        SkillButton_Bar.DOMove(Skill_OutPoint.position, time2FlyWindows).SetUpdate(true).OnComplete(() => { UIButton.canClick = true; });
    }
    /// <summary>
    /// Intro sequence: wait 0.5 s, show the controls, wait 0.5 s, post ON_PLAY_GAME, wait 2 s, show
    /// the tutorial. These waits use scaled time, so a pause during them holds them.
    /// </summary>
    IEnumerator DeleyBeforLoadScene()
    {
        UIButton.canClick = false;
        yield return new WaitForSeconds(time2FlyWindows);
        SwitchUI_Play(UI.PLAY);
        yield return new WaitForSeconds(time2FlyWindows);
        this.PostEvent(EVENT_ID.ON_PLAY_GAME);
        yield return new WaitForSeconds(2f);
        ShowTutorial();
    }

    void PauseWindowsFlyIn()
    {
        UIButton.canClick = false;

        // Pause and game over hide the pause button and info labels; GameOverWindowsFlyOut shows
        // them again.
        btn_Pause.SetActive(false);
        UI_LableInfo.SetActive(false);

        PauseTitle_Bar.DOMove(PauseTitle_InPoint.position, time2FlyWindows).SetUpdate(true);
        PauseTable_Bar.DOMove(PauseTable_InPoint.position, time2FlyWindows).SetUpdate(true).OnComplete(() => { UIButton.canClick = true; });
    }
    void PauseWindowsFlyOut()
    {
        UIButton.canClick = false;

        PauseTitle_Bar.DOMove(PauseTitle_OutPoint.position, time2FlyWindows).SetUpdate(true);
        PauseTable_Bar.DOMove(PauseTable_OutPoint.position, time2FlyWindows).SetUpdate(true).OnComplete(() => { UIButton.canClick = true; });
    }
    void GameOverWindowsFlyIn()
    {
        UIButton.canClick = false;

        btn_Pause.SetActive(false);
        UI_LableInfo.SetActive(false);
        // Fades the tutorial out if it is still up when the game ends.
        HideTutorial();

        lbl_NewScore.text = "" + score;
        lbl_NewWay.text = "" + GameState.currWave;

        // The record animation plays only when OnGameOver found a new wave or score best.
        if (isBestScore)
        {
            NewRecord_Tween.ResetToBeginning();
            NewRecord_Tween.PlayForward();
        }


        GameOverTitle_Bar.DOMove(GameOverTitle_InPoint.position, time2FlyWindows).SetUpdate(true);
        GameOverTable_Bar.DOMove(GameOverTable_InPoint.position, time2FlyWindows).SetUpdate(true).OnComplete(() => { UIButton.canClick = true; });
    }
    void GameOverWindowsFlyOut()
    {
        UIButton.canClick = false;

        btn_Pause.SetActive(true);
        UI_LableInfo.SetActive(true);

        GameOverTitle_Bar.DOMove(GameOverTitle_OutPoint.position, time2FlyWindows).SetUpdate(true);
        GameOverTable_Bar.DOMove(GameOverTable_OutPoint.position, time2FlyWindows).SetUpdate(true).OnComplete(() => { UIButton.canClick = true; });
    }

    #endregion 
    #region TUTORIAL
    [Header("TUTORIAL")]
    /// <summary>
    /// Kiểm tra đang show tutorial
    /// </summary>
    bool isShowTutorial = false;
    public TweenAlpha Tutorial_Tween;
    public Transform TutorialUI;
    public Transform TutorialShot_Label;
    public Transform TutorialSkill_Label;
    public Transform TutorialBullet_Label;


    void ShowTutorial()
    {
        isShowTutorial = true;
        Tutorial_Tween.ResetToBeginning();
        Tutorial_Tween.PlayForward();
    }
    void HideTutorial()
    {
        isShowTutorial = false;
        Tutorial_Tween.PlayReverse();
    }
    #endregion
       
    TweenAlpha Ani_MessageNewWave;

    void Update()
    {
        // Nothing here runs while paused, including the kill bar animation.
        if (GameState.isPauseGame)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // The tap that hides the tutorial is still raycast below, so it can also move the
            // player.
            if (isShowTutorial)
            {
                HideTutorial();
            }

             Ray ray = Camera3d.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                // A tap on a collider tagged ButtonMovePlayer posts a shot, then a move whose
                // target is parsed from the collider's name. That name must be an integer string,
                // or int.Parse throws a FormatException.
                if (hitInfo.collider && hitInfo.collider.tag == "ButtonMovePlayer")
                {
                    this.PostEvent(EVENT_ID.ON_PLAYER_SHOOT);
                    this.PostEvent(EVENT_ID.ON_PLAYER_MOVE, int.Parse(hitInfo.collider.name));
                }
            }
        }
        if (isUpdateKillProgress)
        {
            // The bar rises at 1.0 fill per second and is clamped to currpercent. Going from 0.3
            // to 0.4 takes about 0.1 s; reaching 1 hands over to the drain step below.
            Kill_Progress.fillAmount += Time.deltaTime;
            if (Kill_Progress.fillAmount >= currpercent)
            {
                Kill_Progress.fillAmount = currpercent;
                isUpdateKillProgress = false;
                if (currpercent >= 1)
                {
                    isUpdateKillProgressDown = true;
                }
            }
        }
        if (isUpdateKillProgressDown)
        {
            // Drains at the same rate, taking one second from full to empty, then clamps at 0 and
            // clears the flag.
            Kill_Progress.fillAmount -= Time.deltaTime;
            if (Kill_Progress.fillAmount <= 0)
            {
                Kill_Progress.fillAmount = 0;
                isUpdateKillProgressDown = false;
            }
        }
    }
}
