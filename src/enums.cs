/// <summary>
/// Shared game-wide enums and constants: event ids for the messaging calls, shop and UI states,
/// item, bullet and tank kinds, and service ids.
/// </summary>
public enum API_NAME { put_log, GET_RESOURCE, QUANGCAOCHEO }
public enum BOSS_TYPE { BOSS_1, BOSS_2, BOSS_3, BOSS_4 };
public enum BULLET_TYPE { NORMAL, RAY3, ARTILLERY, ROCKET };
public enum EFFECT_TYPE {
    BULLET_NORMAL,
    BULLET_ARTILLERY,
    BULLET_ROCKET,
    TANK_SPAWN,
    TANK_SHOT,
    TANK_GETHIT,
    TANK_DEATH,
    ITEM_COIN,
    ITEM_SHIELD,
    ITEM_HEALTH
};
/// <summary>
/// Explicit numbers fix each id's value, so adding an event in the middle shifts none of the
/// others; IAPController posts ON_UPDATE_COIN, and LanguageModel answers ON_CHANGE_LANGUAGE with
/// ON_UPDATE_LANGUAGE.
/// </summary>
public enum EVENT_ID {
    None = 0,
    ON_PLAYER_SHOOT = 1,
    ON_PLAYER_SHOOT_RAY3 = 2,
    ON_PLAYER_SHOOT_ARTILLERY = 3,
    ON_PLAYER_SHOOT_ROCKET = 4,
    ON_PLAYER_ACTIVE_SKILL = 5,
    ON_PLAYER_MOVE = 6,
    ON_PLAYER_DEAD = 7,
    ON_PLAYER_RESPAWN = 8,
    ON_PLAYER_CHANGE_HP = 9,
    ON_PLAYER_SPAWN = 10,
    ON_PLAYER_UPDATE_HEALTH = 11,
    ON_PLAYER_UPDATE_SHIELD = 12,
    ON_PLAYER_UPDATE_BULLET_RAY3 = 13,
    ON_PLAYER_UPDATE_BULLET_ARTILLERY = 14,
    ON_PLAYER_UPDATE_BULLET_ROCKET = 15,
    ON_BULLET_HIT = 16,
    ON_ENEMY_DEAD = 17,
    ON_ENEMY_ESCAPE = 18,
    ON_NEW_WAVE = 19,
    ON_END_WAVE = 20,
    ON_PLAY_GAME = 21,
    ON_STOP_GAME = 22,
    ON_PAUSE_GAME = 23,
    ON_RESUME_GAME = 24,
    ON_REPLAY_GAME = 25,
    ON_CLEAR_TANK = 26,
    ON_OVER_GAME = 27,
    ON_OPEN_SETTINGS = 28,
    ON_CLOSE_SETTINGS = 29,
    ON_UPDATE_COIN = 30,
    ON_SHOP_BUY = 31,
    ON_SHOW_BANNER = 32,
    ON_HIDE_BANNER = 33,
    ON_SHOW_INTERSTITIAL = 34,
    ON_CHANGE_LANGUAGE = 35,
    ON_UPDATE_LANGUAGE = 36,
    ON_SHOW_LEADERBOARD = 37,
    ON_SHOW_ACHIEVEMENT = 38
};
/// <summary>
/// NONE is pinned to 0, the default of an unset field; the others follow as 1 to 6.
/// </summary>
public enum ITEM_TYPE { NONE = 0, COIN, HEALTH, SHIELD, BULLET_RAY3, BULLET_ARTILLERY, BULLET_ROCKET };
public enum PLAYER_POSITION { IDLE, LEFT, RIGHT };
public enum PLAYER_SKILL { TURRET, SHIELD, FIRE_LINE, BOOM_RAIN };
/// <summary>
/// Leaderboard and achievement ids kept as const strings, so they are copied into calling code at
/// compile time.
/// </summary>
public static class GCIDs {
    public const string leaderboard_highest_level = "YOUR_LEADERBOARD_HIGHEST_LEVEL_ID";
    public const string achievement_get_level_50 = "YOUR_ACHIEVEMENT_GET_LEVEL_50_ID";
    public const string achievement_get_1000_kills = "YOUR_ACHIEVEMENT_GET_1000_KILLS_ID";
    public const string achievement_get_level_100 = "YOUR_ACHIEVEMENT_GET_LEVEL_100_ID";
    public const string leaderboard_total_kill = "YOUR_LEADERBOARD_TOTAL_KILL_ID";
    public const string achievement_get_level_25 = "YOUR_ACHIEVEMENT_GET_LEVEL_25_ID";
    public const string achievement_get_level_75 = "YOUR_ACHIEVEMENT_GET_LEVEL_75_ID";
}
public enum LOG_TYPE { TRACKING, ERROR, OTHER };
/// <summary>
/// IAPController.OnShopBuy switches on these: TANK_2 to TANK_4 buy tank slots 1 to 3, BULLET_1 to
/// BULLET_4 spend coins on ammo, GOLD_1 to GOLD_3 buy coin packs and GOLD_4 removes ads; TANK_1 has
/// no case.
/// </summary>
public enum SHOP_TYPE {
    TANK_1,
    TANK_2,
    TANK_3,
    TANK_4,
    BULLET_1,
    BULLET_2,
    BULLET_3,
    BULLET_4,
    GOLD_1,
    GOLD_2,
    GOLD_3,
    GOLD_4
};
public enum SOUND_TYPE { BULLET_LAUCH, EXPLODE, EXPLODE_2, FLAK, SFX_SHOT };
public enum TANK_TYPE { PLAYER, ENEMY, BOSS };
/// <summary>
/// NONE is 0, the default for an unset UI value.
/// </summary>
public enum UI { NONE = 0, HOME, SHOP, SHOP_CHARACTER, SHOP_BULLET, SHOP_GOLD, PLAY, PAUSE, GAMEOVER, SETTINGS, SPIN };
public enum UpdateType { FILE, DIRECTORY };

/// <summary>
/// Three lists that stay null in a default DATAEXPORT until assigned.
/// </summary>
public struct DATAEXPORT
{
    public System.Collections.Generic.List<int> MaxByte;

    public System.Collections.Generic.List<string> ListFileName;

    public System.Collections.Generic.List<int> order;

}
