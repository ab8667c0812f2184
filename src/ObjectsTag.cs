/*
 * Constant tag strings, compiled into callers as literals, plus three Vietnamese shop messages
 * that do not come from LanguageModel.
 */
using UnityEngine;

public class ObjectsTag {
    public const string Player = "Player";
    public const string Enemy = "Enemy";
    public const string PlayerBullet = "PlayerBullet";
    public const string EnemyBullet = "EnemyBullet";
    public const string ButtonMovePlayer = "ButtonMovePlayer";
    public const string Explosion = "Explosion";
    public const string Plane = "Plane";
    public const string Wall = "Wall";
    public const string None = "None";

    /// <summary>
    /// Fixed texts for not enough coins, a successful buy and an item already owned.
    /// </summary>
    public const string Message_BuyFail = "Không đủ xèng!";
    public const string Message_BuySuccess = "Mua thành công";
    public const string Message_CantBuy = "Đã mua rồi";
}
