// The host's part of the start: the scenes and prefabs that the Unity editor would hold, built in code.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Register builds the shared prefabs once into the static fields, then registers three scene
/// builders under indexes 0, 1 and 2. The builders copy or hand out those prefabs and create each
/// scene's objects directly in code.
/// </summary>
public static class Scenes
{
    // The world: five roads along z, enemies coming from far ahead, the player at the origin facing them.
    public const float StartZ = 60, EndZ = -12, BorderZ = -5, RoadGap = 4;
    /// <summary>
    /// With RoadGap 4, roads 0 to 4 sit at x = -8, -4, 0, 4 and 8, so road 2 is straight ahead of
    /// the player.
    /// </summary>
    public static float RoadX(int road) => (road - 2) * RoadGap;

    /// <summary>
    /// These are filled by BuildPrefabs inside Register, and Scene1 and Scene2 read them, so
    /// Register has to run before either scene is built.
    /// </summary>
    public static GameObject[] PlayerTanks, PlayerSkills, Enemies, Bosses, PlayerBullets, EnemyBullets, Items, Effects;
    /// <summary>
    /// SkillBullet is one bullet shared by all four skills, and the two ad screens are handed to
    /// SDKManager in Scene1.
    /// </summary>
    public static GameObject SkillBullet, UI_Portrail, UI_Landscape;

    public static void Register()
    {
        // The flag is set only while BuildPrefabs runs, and the finally clears it even if building
        // throws.
        Host.BuildingPrefabs = true;
        try { BuildPrefabs(); } finally { Host.BuildingPrefabs = false; }
        // Indexes 0 to 2 are Loading, Home and Play in that order, and Game.Start loads 0.
        Host.RegisterScene(0, Scene0);
        Host.RegisterScene(1, Scene1);
        Host.RegisterScene(2, Scene2);
    }

    // Scene 0 Loading: the resource update and the loading bar.
    static void Scene0()
    {
        // The UI root sits at y = -500, far below the roads at y = 0 and the camera at y = 14, as
        // the Play UI root does in Scene2.
        var ui = Obj("UI Root", null, new Vector3(0, -500, 0)).transform;
        Fill(Add<LoadingHandler>("LoadingHandler", ui));
        Fill(Add<UpdateMgr>("UpdateMgr", ui));
        var bar = Add<LoadingAnimation>("LoadingAnimation", ui);
        // Fill only touches reference fields that are still null, so values set like these are
        // kept.
        bar.changePercent = 0.1f;
        bar.repeatRate = 0.1f;
        Fill(bar);
        Add<AtlasMgr>("AtlasMgr", ui);
    }

    // Scene 1 Home: the handlers, the roads with their start and end points, the border, the camera and the player's tanks.
    static void Scene1()
    {
        Add<GameState>("GameState");
        Add<LanguageModel>("LanguageModel");
        var ads = Add<AdMobHandler>("AdMobHandler");
        // These are set after AddComponent, so the ad handler's Awake has already run without
        // them; only its Start and later code see them.
        ads.Enable_Banner = ads.Enable_Interstitial = true;
        ads.Android_Banner = "banner";
        ads.Android_Interstitial = "interstitial";
        ads.Android_RewardVideo = "rewardedVideo";
        Add<IAPController>("IAPController");
        var sdk = Add<SDKManager>("SDKManager");
        sdk.UI_Portrail = UI_Portrail;
        sdk.UI_Landscape = UI_Landscape;
        sdk.MovieMaterial = new Material(Shader.Find("Unlit/Texture"));
        // These paths must match the names BuildPrefabs gave Host.RegisterResource; a path that
        // doesn't match leaves the field null.
        sdk.InstallBonusUIPrefab = (GameObject)Resources.Load("SDKPrefabs/InstallBonusUI");
        sdk.InstallBonusScrollPrefab = (GameObject)Resources.Load("SDKPrefabs/InstallBonusScroll");
        sdk.InstallBonusItemPrefab = (GameObject)Resources.Load("SDKPrefabs/InstallBonus_Item");
        Add<FacebookHandler>("FacebookHandler");
        Add<LeaderboardHandler>("LeaderboardHandler");
        // Enum.GetNames lists names in value order, so slot i holds the effect of value i, as
        // ShowEffect indexes it, as long as the values run from 0 without gaps.
        Add<ParticleController>("ParticleController").ArrayEffect = Effects;

        var ui = Obj("UI Root", null, new Vector3(0, -500, 0)).transform;
        // Fill has to run before Off and the background loop, because the fields those lines use
        // are the children Fill creates.
        var home = Add<HomeHandler>("HomeHandler", ui);
        Fill(home);
        // Each name must be a public GameObject field of HomeHandler; GetField gives null for any
        // other name, and the call then throws.
        Off(home, "Load", "ShopMessage", "Rain", "Fog", "WindowsShopBuy", "ShopBack_Button", "Shop_Camera", "SpinBackButton", "SpinYouGot", "CharacterTap", "BulletTap", "GoldTap");
        // Only the first background starts opaque; with four backgrounds, for example, the alphas
        // are 1, 0, 0, 0.
        for (int i = 0; i < home.ListTextureBackground.Length; i++) home.ListTextureBackground[i].color = new Color(1, 1, 1, i == 0 ? 1 : 0);
        var settings = Add<SettingHandler>("SettingHandler", ui);
        // One clip per SOUND_TYPE, in value order, is set before Fill, which keeps any field that
        // already holds a value.
        settings.ArraySound = Enum.GetNames(typeof(SOUND_TYPE)).Select(n => new AudioClip(n)).ToArray();
        Fill(settings);
        // BGM is one of the children Fill creates, so its clip can only be set after the call.
        settings.BGM.clip = new AudioClip("BGM");
        // Fill creates the settings window active, so it is hidden here.
        settings.SettingsWindow.SetActive(false);

        // Road0 to Road4 each sit at RoadX of their index, and every array built from roads below
        // keeps this order.
        var roads = Enumerable.Range(0, 5).Select(i => Obj("Road" + i, null, new Vector3(RoadX(i), 0, 0)).transform).ToArray();
        foreach (var road in roads)
        {
            // Start is 60 ahead and turned 180° about y, so its forward points down -z toward the
            // player; End is at z = -12, behind the border at -5 and the player at 0.
            Obj("Start", road, new Vector3(0, 0, StartZ)).transform.localRotation = Quaternion.Euler(0, 180, 0);
            Obj("End", road, new Vector3(0, 0, EndZ));
        }
        var border = Obj("Border", null, new Vector3(0, 0, BorderZ));
        border.AddComponent<BoderController>();
        // The width is 5 × 4 + 4 = 24, spanning x = -12 to 12: the outer roads at ±8 with 4 to
        // spare.
        Box(border, Vector3.zero, new Vector3(5 * RoadGap + 4, 6, 1));
        // The camera stands 14 up and 16 behind the origin, pitched 30° down over the roads.
        var cam = Obj("Main Camera", null, new Vector3(0, 14, -16));
        cam.tag = "MainCamera";
        cam.transform.localRotation = Quaternion.Euler(30, 0, 0);
        cam.AddComponent<Camera>();

        // Each tank prefab is copied once; the prefabs were left inactive, and Instantiate keeps
        // that state, so every copy starts inactive.
        var players = PlayerTanks.Select(p => Copy(p)).ToArray();
        // ArrayRoad is set on the copies only, so the prefabs never hold this scene's transforms.
        foreach (var p in players) p.GetComponent<PlayerController>().ArrayRoad = roads;
        var gm = Add<GameManager>("GameManager");
        gm.ArrayPlayer = players;
        gm.ArrayPlayerSkill = PlayerSkills.Select(s => Copy(s)).ToArray();
        // Enemies and bosses are passed as prefabs, not copies, unlike the player tanks and skills
        // above.
        gm.ArrayEnemy = Enemies;
        gm.ArrayBoss = Bosses;
        // Both arrays follow the roads' order, so start i and end i lie on road i.
        gm.EnemyStartPosition = roads.Select(r => r.Find("Start")).ToArray();
        gm.EnemyEndPosition = roads.Select(r => r.Find("End")).ToArray();
    }

    // Scene 2 Play, over Home: the play UI and the five move-road colliders, high above everything else on the roads.
    static void Scene2()
    {
        var play = Add<PlayHandler>("PlayHandler", Obj("UI Play", null, new Vector3(0, -500, 0)).transform);
        // The label and its fade are made before Fill, so Fill leaves them as they are.
        play.lbl_MessageNewWave = Add<UILabel>("lbl_MessageNewWave", play.transform);
        Fade(play.lbl_MessageNewWave.gameObject);
        play.SkillIcon = Obj("SkillIcon", play.transform).transform;
        for (int i = 0; i < PlayerSkills.Length; i++) Obj("SkillIcon" + i, play.SkillIcon);
        Fill(play);
        for (int i = 0; i < 5; i++)
        {
            // Move road i is named "i", which is what Game.Tap looks up; it sits over road i at y
            // = 4, centred at z = (60 + -5) / 2 = 27.5.
            var road = Obj(i.ToString(), null, new Vector3(RoadX(i), 4, (StartZ + BorderZ) / 2));
            road.tag = ObjectsTag.ButtonMovePlayer;
            // The box is 60 - (-5) = 65 deep, covering z = -5 to 60, and 3.6 wide, which leaves
            // 0.4 between neighbours.
            Box(road, Vector3.zero, new Vector3(RoadGap - 0.4f, 0.2f, StartZ - BorderZ));
        }
    }

    static void BuildPrefabs()
    {
        // One effect per EFFECT_TYPE name, each despawning after 1 second.
        Effects = Enum.GetNames(typeof(EFFECT_TYPE)).Select(n => { var g = Obj("Effect_" + n); g.AddComponent<DespawnAfterSeconds>().timer = 1; return g; }).ToArray();
        // Slot 0 stays null because the loop starts at 1, and tanks get this array with that empty
        // slot.
        Items = new GameObject[Enum.GetValues(typeof(ITEM_TYPE)).Length];
        for (int i = 1; i < Items.Length; i++)
        {
            Items[i] = Obj("Item_" + (ITEM_TYPE)i);
            Box(Items[i], new Vector3(0, 1, 0), new Vector3(1.5f, 1.5f, 1.5f));
            Items[i].AddComponent<ItemController>().item_type = (ITEM_TYPE)i;
        }
        // Player bullets get force 2000 and despawn time 2, enemy bullets 1000 and 4; both arrays
        // are indexed by BULLET_TYPE.
        PlayerBullets = Bullets("Player", ObjectsTag.PlayerBullet, 2000, 2);
        EnemyBullets = Bullets("Enemy", ObjectsTag.EnemyBullet, 1000, 4);
        SkillBullet = Bullet("SkillBullet", ObjectsTag.PlayerBullet, BULLET_TYPE.NORMAL, 2000, 2, 2, 0.5f, null);

        PlayerTanks = new GameObject[4];
        PlayerSkills = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Tanks 0 to 3 get 10, 15, 20 and 25 HP, no points and three shot positions.
            var tank = Tank<PlayerController>("PlayerTank" + i, ObjectsTag.Player, TANK_TYPE.PLAYER, 10 + 5 * i, 0, PlayerBullets, 3, false);
            tank.Shield = Obj("Shield", tank.transform);
            tank.Shield.SetActive(false);
            // In Tank's layout position 1 is at x = -1, turned -8°, and position 2 at x = 1,
            // turned +8°, so three shots fan out.
            for (int s = 1; s < 3; s++) tank.ArrayShotPosition[s].localRotation = Quaternion.Euler(0, s == 1 ? -8 : 8, 0);
            PlayerTanks[i] = tank.gameObject;
            var skill = Add<PlayerSkill>("PlayerSkill" + i);
            skill.skill = (PLAYER_SKILL)i;
            skill.Bullet = SkillBullet;
            // FIRE_LINE lasts 1, BOOM_RAIN 2 and the other skills 5, each repeating every 0.5.
            skill.duration = skill.skill == PLAYER_SKILL.FIRE_LINE ? 1 : skill.skill == PLAYER_SKILL.BOOM_RAIN ? 2 : 5;
            skill.repeatRate = 0.5f;
            // SHIELD has no shot positions; each other skill gets one per road, at RoadX(r), 1 up
            // and 2 ahead of the skill object.
            skill.ArrayShotPosition = skill.skill == PLAYER_SKILL.SHIELD ? new Transform[0]
                : Enumerable.Range(0, 5).Select(r => Obj("ShotPosition" + r, skill.transform, new Vector3(RoadX(r), 1, 2)).transform).ToArray();
            PlayerSkills[i] = skill.gameObject;
            PlayerSkills[i].SetActive(false);
            PlayerTanks[i].SetActive(false);
        }
        Enemies = Enumerable.Range(0, 4).Select(i => Tank<EnemyController>("Enemy" + i, ObjectsTag.Enemy, TANK_TYPE.ENEMY, new[] { 2, 2, 3, 4 }[i], new[] { 10, 15, 20, 30 }[i], EnemyBullets, 1, false).gameObject).ToArray();
        Bosses = Enumerable.Range(0, 4).Select(i =>
        {
            // Every boss has 10 HP, is worth 100 points and has five shot positions in the larger
            // box; the next lines replace its bullet array.
            var boss = Tank<BossController>("Boss" + i, ObjectsTag.Enemy, TANK_TYPE.BOSS, 10, 100, EnemyBullets, 5, true);
            boss.boss_type = (BOSS_TYPE)i;
            // Angry bosses fire ArrayBullet[1] as artillery or rockets: a shell that explodes.
            boss.ArrayBullet = new[] { EnemyBullets[(int)BULLET_TYPE.NORMAL], EnemyBullets[(int)BULLET_TYPE.ARTILLERY] };
            return boss.gameObject;
        }).ToArray();

        UI_Portrail = AdScreen("UI_Portrail");
        UI_Landscape = AdScreen("UI_Landscape");
        var bonusUI = Obj("InstallBonusUI");
        // InstallBonusUI/Anchor/InstallBonus/5.ViewPort holds the TopLeft and ButtomRight
        // children.
        var viewPort = Obj("5.ViewPort", Obj("InstallBonus", Obj("Anchor", bonusUI.transform).transform).transform).transform;
        Obj("TopLeft", viewPort);
        Obj("ButtomRight", viewPort);
        Add<Camera>("Camera", bonusUI.transform);
        // This is registered under the same path Scene1 passes to Resources.Load.
        Host.RegisterResource("SDKPrefabs/InstallBonusUI", bonusUI);
        var scroll = Obj("InstallBonusScroll");
        Obj("ItemList", Obj("Anchor", scroll.transform).transform);
        Add<UIDraggableCamera>("InstallBonusCamera", scroll.transform).gameObject.AddComponent<UIViewport>();
        Host.RegisterResource("SDKPrefabs/InstallBonusScroll", scroll);
        var item = Obj("InstallBonus_Item");
        item.AddComponent<UIDragCamera>();
        Add<UITexture>("1.Background", item.transform);
        Add<UITexture>("2.Icon", item.transform);
        Add<UILabel>("3.Name", item.transform);
        Add<UILabel>("4.Point", item.transform);
        Add<UIButton>("Button", item.transform);
        var deactive = Add<UIDragCamera>("5.Deactive", item.transform).gameObject;
        deactive.SetActive(false);
        Host.RegisterResource("SDKPrefabs/InstallBonus_Item", item);
    }

    // Bullets of each BULLET_TYPE for one side; artillery and rockets leave an explosion.
    static GameObject[] Bullets(string side, string tag, float force, float time)
    {
        // One explosion per side, a sphere of radius 3 with a 0.5 timer, is shared by that side's
        // exploding bullets.
        var explosion = Obj(side + "Explosion");
        explosion.AddComponent<SphereCollider>().radius = 3;
        explosion.AddComponent<ExplosionController>().timer = 0.5f;
        // Damage is 5 for ROCKET, 3 for ARTILLERY and 1 otherwise, and every value from
        // ARTILLERY's up gets the explosion. Index t equals the enum value, which PlayerController
        // relies on when it reads ArrayBullet[1] to [3].
        return Enumerable.Range(0, 4).Select(t => Bullet(side + "Bullet_" + (BULLET_TYPE)t, tag, (BULLET_TYPE)t, force, time,
            t == (int)BULLET_TYPE.ROCKET ? 5 : t == (int)BULLET_TYPE.ARTILLERY ? 3 : 1, 0.5f, t >= (int)BULLET_TYPE.ARTILLERY ? explosion : null)).ToArray();
    }

    /// <summary>
    /// Each bullet gets a Rigidbody, a sphere collider of the given radius and a 0.2-second trail,
    /// which is also handed to its BulletController.
    /// </summary>
    static GameObject Bullet(string name, string tag, BULLET_TYPE type, float force, float time, float damage, float radius, GameObject explosion)
    {
        var g = Obj(name);
        g.tag = tag;
        g.AddComponent<Rigidbody>();
        var sphere = g.AddComponent<SphereCollider>();
        sphere.radius = radius;
        var trail = g.AddComponent<TrailRenderer>();
        trail.time = 0.2f;
        var b = g.AddComponent<BulletController>();
        b.bullet_type = type;
        b.force = force;
        b.timeDespawn = time;
        b.damage = damage;
        b.Explosion = explosion;
        b._trail = trail;
        return g;
    }

    // A tank: its trigger box, HP bar, gun animation and shot positions (0 ahead, then alternately left and right).
    static T Tank<T>(string name, string tag, TANK_TYPE type, float hp, int point, GameObject[] bullets, int shots, bool big) where T : TankController
    {
        var g = Obj(name);
        g.tag = tag;
        // Big tanks use a 4 × 3 × 4 box and others 3 × 2 × 3, both centred 1 up.
        Box(g, new Vector3(0, 1, 0), big ? new Vector3(4, 3, 4) : new Vector3(3, 2, 3));
        var tank = g.AddComponent<T>();
        tank.tank_type = type;
        tank.maxHP = tank.currHP = hp;
        tank.point = point;
        tank.ArrayBullet = bullets;
        // Every tank shares the Items array, null slot 0 included.
        tank.ArrayItem = Items;
        tank.Ani_Controller = g.AddComponent<AnimationController>();
        Add<Animation>("Gun", g.transform).clip = new AnimationClip("Ban");
        tank.HPBar = Add<UITexture>("HPBar", g.transform);
        // x = (i even ? 1 : -1) × ((i + 1) / 2) with integer division, so i = 0 to 4 gives x = 0,
        // -1, 1, -2, 2, all 1 up and 2 ahead.
        tank.ArrayShotPosition = Enumerable.Range(0, shots).Select(i => Obj("ShotPosition" + i, g.transform, new Vector3((i % 2 == 0 ? 1 : -1) * ((i + 1) / 2), 1, 2)).transform).ToArray();
        return tank;
    }

    // The cross-promotion screen with the children SDKManager looks up; its close button shows after the ad's time.
    static GameObject AdScreen(string name)
    {
        var root = Obj(name);
        var anchor = Obj("Anchor", root.transform).transform;
        Add<UITexture>("PlayMovie", Obj("Video", anchor).transform);
        foreach (var n in new[] { "Background", "ImageShow", "IconShow", "TitleShow", "InforShow" }) Add<UITexture>(n, anchor);
        var border = Obj("Border", anchor).transform;
        Add<UITexture>("BorderTop", border);
        Add<UITexture>("BorderBottom", border);
        foreach (var n in new[] { "Btn_Close", "Btn_Store", "Btn_MoreGame" }) Add<UIButton>(n, anchor);
        // The close button starts inactive.
        anchor.Find("Btn_Close").gameObject.SetActive(false);
        return root;
    }

    /// <summary>
    /// Fill sets fields of these types and their subtypes, such as UILabel, UITexture or
    /// BoxCollider.
    /// </summary>
    static readonly Type[] UITypes = { typeof(UIWidget), typeof(UITweener), typeof(TypewriterEffect), typeof(UIButton), typeof(Collider), typeof(AudioSource) };

    // As a scene fills the inspector: every unset UI field gets a new child named after it (arrays: 8 prizes, else 4 entries).
    static void Fill(MonoBehaviour mb)
    {
        foreach (var f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            // A field is skipped when it is already set, or when its type is not a GameObject, a
            // Transform, a string array or a subtype of a UITypes entry; a single string is never
            // filled.
            if (f.GetValue(mb) != null || !(type == typeof(GameObject) || type == typeof(Transform) || type == typeof(string) && f.FieldType.IsArray || UITypes.Any(t => t.IsAssignableFrom(type)))) continue;
            if (!f.FieldType.IsArray) { f.SetValue(mb, Part(mb, f.Name, type)); continue; }
            // Names starting with ListGive get 8 slots and the others 4. A string array keeps null
            // entries, while the other arrays get children named after the field plus the index, 0
            // to 3.
            var array = Array.CreateInstance(type, f.Name.StartsWith("ListGive") ? 8 : 4);
            if (type != typeof(string)) for (int i = 0; i < array.Length; i++) array.SetValue(Part(mb, f.Name + i, type), i);
            f.SetValue(mb, array);
        }
        // Out points lie off the screen (below it for the lower bars), and each window starts at its own.
        var points = mb.GetType().GetFields().Where(f => f.FieldType == typeof(Transform)).ToDictionary(f => f.Name, f => (Transform)f.GetValue(mb));
        // points holds every public Transform field once filled, but only those ending in OutPoint
        // or DownPoint are placed.
        foreach (var p in points.Where(p => p.Key.EndsWith("OutPoint") || p.Key.EndsWith("DownPoint")))
        {
            // The match ignores case, so _bottomBar_OutPoint goes to y = -1000 and _titleOutPoint
            // to y = 1000.
            p.Value.localPosition = new Vector3(0, Regex.IsMatch(p.Key, "(?i)bottom|dock|table|bullet|skill|down") ? -1000 : 1000, 0);
            // The window is a Transform field not ending in Point whose key matches, e.g.
            // _bottomBar_OutPoint and BottomBar both reduce to "bottom". When none matches, the
            // default pair's value is null and nothing moves.
            var window = points.FirstOrDefault(w => !w.Key.EndsWith("Point") && Window(w.Key) == Window(p.Key)).Value;
            if (window) window.position = p.Value.position;
        }
    }

    // TitleWindow, BottomBar, BulletButton_Bar and their out points _titleOutPoint, _bottomBar_OutPoint, Bullet_OutPoint share a key.
    static string Window(string name) => Regex.Replace(name.ToLower(), "_|bar|window|button|outpoint", "");

    // An alpha tween fades its widget from full to 0.3.
    static TweenAlpha Fade(GameObject g)
    {
        var tween = g.AddComponent<TweenAlpha>();
        tween.to = 0.3f;
        return tween;
    }

    static object Part(MonoBehaviour mb, string name, Type type)
    {
        var g = Obj(name, mb.transform);
        // A TweenAlpha child first gets a UITexture, so the tween has a widget to fade.
        if (type == typeof(TweenAlpha)) g.AddComponent<UITexture>();
        // The result is whatever the field's type needs: the object itself, its transform, the new
        // tween or a new component of that type.
        return type == typeof(GameObject) ? g : type == typeof(Transform) ? g.transform : type == typeof(TweenAlpha) ? Fade(g) : (object)g.AddComponent(type);
    }

    static void Off(MonoBehaviour mb, params string[] fields)
    {
        foreach (var f in fields) ((GameObject)mb.GetType().GetField(f).GetValue(mb)).SetActive(false);
    }

    static GameObject Copy(GameObject prefab)
    {
        var g = UnityEngine.Object.Instantiate(prefab);
        // Instantiate adds a "(Clone)" suffix to the name, so the prefab's name is put back.
        g.name = prefab.name;
        return g;
    }

    static void Box(GameObject g, Vector3 center, Vector3 size)
    {
        var box = g.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
    }

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default)
    {
        var g = new GameObject(name);
        // The object is parented with worldPositionStays false and then placed by localPosition,
        // so the position is relative to the parent, or is the world position when there is none.
        if (parent) g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent).AddComponent<T>();
}
