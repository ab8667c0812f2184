/*
 * Plays the game scene through Do commands and Live lookups, reaching into GameState, PlayerPrefs
 * and UI labels to check waves, controls, bullets, items, game over, pause and the revive price.
 * Most tests start with Play, which launches and then clicks Play. Enemy and Spawn place pooled
 * prefabs straight into the level, and direct ChangeHP or PostEvent calls skip the steps a test
 * does not need. Tuple asserts compare several values at once, so the order of the elements on
 * both sides must match.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Looked up again on each access so it follows scene reloads; P is null once Home is reached,
    /// which two tests assert.
    /// </summary>
    static PlayHandler P => Live<PlayHandler>();
    static GameManager GM => Live<GameManager>();
    static PlayerController Player => Live<PlayerController>();
    static EnemyController[] Enemies() => Object.FindObjectsOfType<EnemyController>();
    /// <summary>
    /// Counts active bullets whose names are the prefab name plus a space, so a prefab whose name
    /// only extends this one is not counted.
    /// </summary>
    static int Shots(string prefab) => Object.FindObjectsOfType<BulletController>().Count(b => b.name.StartsWith(prefab + " "));

    void Play()
    {
        Launch();
        // The 1.2 s lets the controls finish flying in before a test acts.
        Do("click HomeHandler.btn_Play_Click", "wait 1.2");
    }

    /// <summary>
    /// Places at ground height; turn rotates about Y, and 180 faces the object back toward the
    /// player.
    /// </summary>
    static GameObject Spawn(GameObject prefab, float x, float z, float turn = 0) => SimplePool.Spawn(prefab, new Vector3(x, 0, z), Quaternion.Euler(0, turn, 0));

    static EnemyController Enemy(int type, float x, float z)
    {
        var e = Spawn(Scenes.Enemies[type], x, z).GetComponent<EnemyController>();
        // Sends the tank toward the third end point so it moves and can escape like a spawned wave
        // tank.
        e.TankMove(GM.EnemyEndPosition[2]);
        return e;
    }

    // Play clears the background tanks, flies the controls in, shows the equipped tank and starts wave 1.
    [Fact]
    public void PlayStartsWaveOne()
    {
        Launch();
        Assert.NotEmpty(Enemies());
        // Set before the click so Play shows tank 2 and its skill icon, child 2.
        GameState.currTank = 2;
        Do("click HomeHandler.btn_Play_Click", "wait 0.1");
        Do("wait 1.1");
        Assert.Empty(Enemies());
        Assert.Equal((Vector3.zero, true), (GameObject.Find("PlayerTank2").transform.position, P.SkillIcon.GetChild(2).gameObject.activeSelf));
        Assert.Equal(P.Bullet_InPoint.position, P.BulletButton_Bar.position);
        Assert.Equal((1, 2, false), (GameState.currWave, GameState.maxEnemy, GameState.isPauseGame));
        Assert.Equal("Wave 1", P.lbl_MessageNewWave.text);
    }

    // Waves of the right tanks 1 to 2.9 s apart and 3 s after each wave's start, wave 5's boss last on road 2 and angry below half HP, labels, kill bar, the sky after the boss.
    [Fact]
    public void WavesSpawnEndAndBringABoss()
    {
        Play();
        var spawns = new System.Collections.Generic.List<(int wave, string name, float x, int frame)>();
        // Capped at 5000 steps of 0.02 s, 100 s, in case a wave stalls; each tank is recorded and
        // killed with 100 damage in the step it appears, so each spawn is listed once.
        for (int f = 0; GameState.currWave < 6 && f < 5000; f++)
        {
            Do("wait 0.02");
            foreach (var e in Enemies())
            {
                spawns.Add((GameState.currWave, e.name, e.transform.position.x, f));
                if (e is BossController boss)
                {
                    // The wave-5 boss has 10 HP: 5 damage leaves 5, half, and it is not angry; one
                    // more leaves 4, below half, and it is.
                    boss.ChangeHP(5);
                    Assert.False(boss.isBossGetAngry);
                    boss.ChangeHP(1);
                    Assert.True(boss.isBossGetAngry);
                }
                e.ChangeHP(100);
            }
        }
        // Waves 1 to 4 hold 2, 3, 4 and 5 tanks, 14 in all, and wave 5 holds 3, giving 17.
        Assert.Equal(17, spawns.Count);
        Assert.All(spawns.Take(14), s => Assert.Matches("^Enemy[012] ", s.name));
        Assert.Equal(new[] { "Enemy", "Enemy", "Boss0" }, spawns.Skip(14).Select(s => s.name[..5]));
        Assert.All(spawns.Skip(14), s => Assert.Equal(s.name[..5] == "Boss0", s.x == 0));
        // Zip pairs each spawn with the one before: within a wave the gap is 50 to 145 steps (1 to
        // 2.9 s), and across waves it is exactly 150 (3 s).
        Assert.All(spawns.Skip(1).Zip(spawns, (s, prev) => (s.frame - prev.frame, s.wave == prev.wave)), g => Assert.InRange(g.Item1, g.Item2 ? 50 : 150, g.Item2 ? 145 : 150));
        // Once the loop ends in wave 6, the first tank appears after 3 s and is killed so the
        // labels and kill bar show one kill.
        Do("wait 3.1");
        Enemies().Single().ChangeHP(100);
        Do("wait 0.5");
        Assert.Equal(("Wave 6", "6", "1", GameState.maxEnemy + ""), (P.lbl_MessageNewWave.text, P.lbl_WaveNumber.text, P.lbl_currentEnemy.text, P.lbl_maxEnemy.text));
        Assert.Equal(1f / GameState.maxEnemy, P.Kill_Progress.fillAmount);
        Assert.True(HomeHandler.Instance.ListTextureBackground[1].color.a >= 1);
    }

    // A tap moves and shoots, the shoot button, special shots while ammo lasts (a rocket with none fires nothing), the skill at full energy.
    [Fact]
    public void ControlsMoveShootAndSpendAmmo()
    {
        Launch();
        // One shell each for ray3 and artillery, while rocket stays at 0, so the rocket button
        // must fire nothing.
        GameState.currAmmoRay3 = GameState.currAmmoArtillery = 1;
        Do("click HomeHandler.btn_Play_Click", "wait 1.2", "tap 4");
        Assert.Equal((4, Scenes.RoadX(4)), (GameState.currPos, Player.transform.position.x));
        Assert.Equal("1", P.lbl_BulletRay3.text);
        Do("click PlayHandler.btn_Shot_Click", "click PlayHandler.btn_ShotRay3_Click", "click PlayHandler.btn_ShotArtillery_Click", "click PlayHandler.btn_ShotRocket_Click");
        // Two normal bullets, from the tap and the shot button; ray3 fires three at once.
        Assert.Equal((2, 3, 1, 0), (Shots("PlayerBullet_NORMAL"), Shots("PlayerBullet_RAY3"), Shots("PlayerBullet_ARTILLERY"), Shots("PlayerBullet_ROCKET")));
        Assert.Equal((0, 0, 0), (GameState.currAmmoRay3, GameState.currAmmoArtillery, GameState.currAmmoRocket));
        Assert.Equal(("0", "0", "0"), (P.lbl_BulletRay3.text, P.lbl_BulletArtillery.text, P.lbl_BulletRocket.text));
        // The spent ammo is saved to PlayerPrefs straight away, without a relaunch.
        Assert.Equal((0, false), (PlayerPrefs.GetInt("currAmmoRay3", -1), P.Ray3Bullet_Collision.enabled));
        // Nine energy is one short: the skill does not start and its button stays off until one
        // kill adds the tenth.
        GameState.currEnegy = 9;
        Do("click PlayHandler.btn_ActiveSkill_Click");
        Assert.Equal((false, false), (GameState.isUsingSkill, P.Skill_Collision.enabled));
        Enemy(0, 0, 40).ChangeHP(5);
        Assert.True(P.Skill_Collision.enabled);
        Do("click PlayHandler.btn_ActiveSkill_Click");
        // Five skill bullets, and the skill ends within the next five seconds.
        Assert.Equal((true, 5), (GameState.isUsingSkill, Shots("SkillBullet")));
        Do("wait 5");
        Assert.False(GameState.isUsingSkill);
    }

    // Two shots kill a tank for its points, one energy and an item.
    [Fact]
    public void ShotsKillATankForScoreEnergyAndAnItem()
    {
        Play();
        var e = Enemy(0, 0, 12);
        Do("click PlayHandler.btn_Shot_Click", "wait 0.3");
        // The first shot leaves the tank at 1 HP; the second kills it.
        Assert.Equal(1, e.currHP);
        // Seeding before the killing shot makes the item drop repeatable, so Single finds exactly
        // one item.
        Random.InitState(1);
        Do("click PlayHandler.btn_Shot_Click", "wait 0.3");
        Assert.False(e.gameObject.activeSelf);
        Assert.Equal(("10", 1, "1"), (P.lbl_Score.text, GameState.currEnegy, P.lbl_currentEnemy.text));
        var item = Object.FindObjectsOfType<ItemController>().Single().transform;
        float z = item.position.z;
        Do("wait 0.5");
        // The dropped item moves toward lower z.
        Assert.True(item.position.z < z);
    }

    // Items the tank drives into: coin +10, health, shield, one of each ammo, saved.
    [Fact]
    public void ItemsGiveCoinHealthShieldAndAmmo()
    {
        Play();
        Player.ChangeHP(4);
        // Index 0 is skipped; the rest spawn on the player at the origin and are picked up within
        // 0.1 s.
        foreach (var item in Scenes.Items.Skip(1)) Spawn(item, 0, 0);
        Do("wait 0.1");
        Assert.Empty(Object.FindObjectsOfType<ItemController>());
        // The HP lost before the pickups is restored to the full 10 and the shield switches on.
        Assert.Equal((10f, 1f, true), (Player.currHP, P.Player_HP.fillAmount, Player.Shield.activeSelf));
        Player.ChangeHP(4);
        // With the shield up, a further 4 damage leaves HP at 10.
        Assert.Equal(10, Player.currHP);
        Assert.Equal(("10", "1", "1", "1"), (P.lbl_Coin.text, P.lbl_BulletRay3.text, P.lbl_BulletArtillery.text, P.lbl_BulletRocket.text));
        Relaunch();
        Assert.Equal((10, 1, 1, 1), (GameState.coin, GameState.currAmmoRay3, GameState.currAmmoArtillery, GameState.currAmmoRocket));
    }

    // An escape ends the game with records; reviving needs the price in coins (too few: nothing) and clears the road, a death ends it again, replay, home.
    [Fact]
    public void GameOverRecordsReviveReplayAndHome()
    {
        Play();
        // Killing this tank scores 10 before the second tank, spawned at the border, escapes and
        // ends the game.
        Enemy(0, 0, 40).ChangeHP(5);
        Spawn(Scenes.Enemies[0], 8, Scenes.BorderZ);
        Do("wait 1", "click PlayHandler.btn_Respawn_Click");
        Assert.True(GameState.isPauseGame);
        // Shows the records of this run (score 10, wave 1) and the first revive price of 50; with
        // 0 coins the revive only logs.
        Assert.Equal(("10", "1", "-50"), (P.lbl_Highest_Score_Number.text, P.lbl_Highest_Wave_Number.text, P.lbl_RevivalCoin.text));
        Assert.True(Logged("Not enought coin"));
        GameState.coin = 60;
        Do("wait 5");
        Assert.NotEmpty(Enemies());
        Do("click PlayHandler.btn_Respawn_Click");
        // 60 minus the 50 price leaves 10, saved to PlayerPrefs at once.
        Assert.Equal((10, 10, false), (GameState.coin, PlayerPrefs.GetInt("coin"), GameState.isPauseGame));
        Assert.Empty(Enemies());
        Do("wait 8");
        Assert.Equal((false, "0"), (GameState.isPauseGame, P.lbl_currentEnemy.text));
        Assert.NotEmpty(Enemies());
        // A marker value: the tween keeping 0.5 after the next game over shows it was not played.
        P.NewRecord_Tween.value = 0.5f;
        Player.ChangeHP(100);
        Do("wait 1");
        // The second game over doubles the price to 100.
        Assert.Equal((true, "-100"), (GameState.isPauseGame, P.lbl_RevivalCoin.text));
        // no new record this time: the record fade stays still
        Assert.Equal((0.5f, "10"), (P.NewRecord_Tween.value, P.lbl_Highest_Score_Number.text));
        Do("click PlayHandler.btn_Replay_Click", "wait 1");
        // Replay resets score, wave and HP to their starting values.
        Assert.Equal(("0", 1, false, 10f), (P.lbl_Score.text, GameState.currWave, GameState.isPauseGame, Player.currHP));
        Player.ChangeHP(100);
        Do("wait 1", "click PlayHandler.btn_Home_Click", "wait 1");
        Assert.Null(P);
        Assert.Equal("1.Home", GameState.currSceen);
        Relaunch();
        Assert.Equal((10, 1), (GameState.highestScore, GameState.highestWave));
    }

    // Pause freezes play, settings open from pause and close back to it, resume, home from pause.
    [Fact]
    public void PauseSettingsResumeAndHome()
    {
        Play();
        var inPoint = P.PauseTable_InPoint.position;
        // The wait runs with timeScale at 0, yet the table is checked at its in point.
        Do("click PlayHandler.btn_Pause_Click", "wait 5");
        Assert.Equal((0f, true), (Time.timeScale, GameState.isPauseGame));
        Assert.Equal(inPoint, P.PauseTable_Bar.position);
        Assert.Empty(Enemies());
        Do("click PlayHandler.btn_Settings_Click", "wait 1");
        Assert.True(SettingHandler.Instance.SettingsWindow.activeSelf);
        Assert.Equal(P.PauseTable_OutPoint.position, P.PauseTable_Bar.position);
        Do("click SettingHandler.btn_CloseSettings_Click", "wait 1");
        Assert.Equal(inPoint, P.PauseTable_Bar.position);
        // After resume, 3.5 s are enough for timeScale to return to 1 and tanks to appear again.
        Do("click PlayHandler.btn_Resume_Click", "wait 3.5");
        Assert.Equal((1f, false), (Time.timeScale, GameState.isPauseGame));
        Assert.NotEmpty(Enemies());
        Do("click PlayHandler.btn_Pause_Click", "wait 1", "click PlayHandler.btn_Home_Click", "wait 1");
        Assert.Null(P);
        // Leaving through Home from pause restores timeScale to 1 and removes the player tank.
        Assert.Equal(("1.Home", 1f), (GameState.currSceen, Time.timeScale));
        Assert.Null(GameObject.Find("PlayerTank0"));
    }

    // Sharing from game over signs in to Facebook first; the stand-in refuses, so nothing is posted.
    [Fact]
    public void ShareFromGameOverSignsInFirst()
    {
        Play();
        // 100 damage kills the player and opens game over, where the share button lives.
        Player.ChangeHP(100);
        Do("wait 1", "click PlayHandler.btn_ShareFB_Click", "wait 0.1");
        Assert.True(Logged("Facebook: sign-in with public_profile,email refused"));
        // me/photos would be logged only if a post were made after sign-in.
        Assert.False(Logged("me/photos"));
    }

    // A video watched from game over adds 50 coins, saved and shown.
    [Fact]
    public void WatchAdFromGameOverPays()
    {
        Play();
        Player.ChangeHP(100);
        Do("wait 1", "click PlayHandler.btn_WatchAds");
        // Starting from 0 coins, the reward gives 50 in GameState, PlayerPrefs and the label.
        Assert.Equal((50, 50, "50"), (GameState.coin, PlayerPrefs.GetInt("coin"), P.lbl_Coin.text));
    }

    // GameManager.CalculateNewWave: wave sizes, each boss wave's boss maxHP, the boss order wrapping after four.
    [Fact]
    public void WaveSizesAndBosses()
    {
        Play();
        // Seeded so the random wave sizes checked against the ranges are repeatable.
        Random.InitState(3);
        for (int w = 1; w <= 25; w++)
        {
            // Raising ON_END_WAVE moves the wave on without having to kill every tank.
            if (w > 1) GM.PostEvent(EVENT_ID.ON_END_WAVE);
            // Boss waves: 5 has 3, 10 has 3 to 4, 15 has 4 to 5, and later ones 5 to 7; waves
            // below 6 have w+1 and later ones w+1 to w+3.
            var (lo, hi) = w % 5 == 0 ? (w == 5 ? (3, 3) : w == 10 ? (3, 4) : w == 15 ? (4, 5) : (5, 7)) : w < 6 ? (w + 1, w + 1) : (w + 1, w + 3);
            Assert.Equal(w, GameState.currWave);
            Assert.InRange(GameState.maxEnemy, lo, hi);
            // The maxHP is read from the prefab: wave 25 gives (25/5-1)%4 = 0, the wave-5 boss
            // again, now with 20 instead of 10, so each boss wave writes the new maxHP onto the
            // prefab.
            if (w % 5 == 0) Assert.Equal(new[] { 10, 14, 18, 20, 20 }[w / 5 - 1], Scenes.Bosses[(w / 5 - 1) % 4].GetComponent<BossController>().maxHP);
        }
    }

    // BulletController: a normal bullet is cancelled by any opposing bullet, a rocket only by a rocket, artillery and ray3 never.
    [Theory]
    [InlineData(BULLET_TYPE.NORMAL, BULLET_TYPE.NORMAL, false, false)]
    [InlineData(BULLET_TYPE.ROCKET, BULLET_TYPE.ROCKET, false, false)]
    [InlineData(BULLET_TYPE.ROCKET, BULLET_TYPE.NORMAL, true, false)]
    [InlineData(BULLET_TYPE.NORMAL, BULLET_TYPE.ROCKET, false, true)]
    [InlineData(BULLET_TYPE.RAY3, BULLET_TYPE.ARTILLERY, true, true)]
    [InlineData(BULLET_TYPE.ARTILLERY, BULLET_TYPE.RAY3, true, true)]
    public void BulletsCancelBullets(BULLET_TYPE mine, BULLET_TYPE theirs, bool mineLeft, bool theirsLeft)
    {
        Play();
        // At x 100, away from the roads and tanks, the two bullets meet head on within 0.2 s; only
        // the cancel rule decides which of them stays active.
        var a = Spawn(Scenes.PlayerBullets[(int)mine], 100, 0);
        var b = Spawn(Scenes.EnemyBullets[(int)theirs], 100, 3, 180);
        Do("wait 0.2");
        Assert.Equal((mineLeft, theirsLeft), (a.activeSelf, b.activeSelf));
    }

    // BulletController hits and ExplosionController: artillery explodes on a tank or the Plane as its side's blast, which hurts each tank once and removes opposing bullets.
    [Fact]
    public void ExplosionsHurtEachTankOnce()
    {
        Play();
        var a = Enemy(3, 100, 0);
        var b = Enemy(3, 102, 0);
        // The enemy shell is held still between the two tanks; the asserts expect it gone and each
        // tank at 1 HP, so overlapping blasts damage a tank once.
        var shell = Spawn(Scenes.EnemyBullets[2], 101, -1);
        shell.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Spawn(Scenes.PlayerBullets[2], 101, -4);
        // This shell faces the player at the origin; its hit takes HP from 10 to 7, shown as 0.7
        // on the bar.
        Spawn(Scenes.EnemyBullets[2], 0, 5, 180);
        // The collider spans x -110 to -90, so both bullets spawned at x -105 and -95 land on it.
        var plane = new GameObject("Plane") { tag = ObjectsTag.Plane }.AddComponent<BoxCollider>();
        plane.size = new Vector3(20, 4, 4);
        plane.transform.position = new Vector3(-100, 0, 0);
        var onPlane = new[] { Scenes.PlayerBullets[2], Scenes.EnemyBullets[3] }.Select((b, i) => SimplePool.Spawn(b, new Vector3(i * 10 - 105, 2, 0), Quaternion.identity)).ToArray();
        Do("wait 0.4");
        Assert.Equal((1f, 1f, 7f, 0.7f), (a.currHP, b.currHP, Player.currHP, P.Player_HP.fillAmount));
        Assert.False(shell.activeSelf || onPlane.Any(s => s.activeSelf));
        var blasts = Object.FindObjectsOfType<ExplosionController>().Select(x => (x.tag, x.transform.position.x, x.transform.position.y)).ToArray();
        // The blasts sit at y 0 even though the bullets were spawned at y 2.
        Assert.Contains((ObjectsTag.PlayerBullet, -105f, 0f), blasts);
        Assert.Contains((ObjectsTag.EnemyBullet, -95f, 0f), blasts);
    }

    // PlayHandler's revive price: 50, 100, 200, 400 over game overs and charged as shown; 50 again after replay and after home.
    [Fact]
    public void RevivePriceDoublesAndResets()
    {
        Play();
        // 250 covers the 200 revive charged later and leaves 50.
        GameState.coin = 250;
        foreach (var price in new[] { "-50", "-100", "-200" })
        {
            // Each game over doubles the shown price without charging anything.
            GM.PostEvent(EVENT_ID.ON_PLAYER_DEAD);
            Assert.Equal(price, P.lbl_RevivalCoin.text);
        }
        Do("wait 1", "click PlayHandler.btn_Respawn_Click");
        Assert.Equal(50, GameState.coin);
        GM.PostEvent(EVENT_ID.ON_PLAYER_DEAD);
        Assert.Equal("-400", P.lbl_RevivalCoin.text);
        // Replay, and later leaving through Home and playing again, each bring the price back to
        // 50.
        Do("wait 1", "click PlayHandler.btn_Replay_Click", "wait 1");
        GM.PostEvent(EVENT_ID.ON_PLAYER_DEAD);
        Assert.Equal("-50", P.lbl_RevivalCoin.text);
        Do("wait 1", "click PlayHandler.btn_Home_Click", "wait 2", "click HomeHandler.btn_Play_Click", "wait 1.2");
        GM.PostEvent(EVENT_ID.ON_PLAYER_DEAD);
        Assert.Equal("-50", P.lbl_RevivalCoin.text);
    }
}
