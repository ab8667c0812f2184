/*
 * Drives the player's tank from events. Awake registers one handler per event through On, which
 * drops the event unless this tank is active. Special shots spend GameState ammo, save it and post
 * an update. Damage goes through ChangeHP, which posts HP changes and death, while the shield
 * coroutine blocks damage for shieldTime seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The player's tank. Listeners are registered once and act only while this tank is the active one.
/// </summary>
public class PlayerController : TankController {

	[Header("Player Stat")]
	// The five roads, indexed by the road number of ON_PLAYER_MOVE.
	public Transform[] ArrayRoad;
	public float shieldTime = 5;
	public GameObject Shield;
	bool isShield;

	protected override void Awake(){
		// A normal shot uses ArrayBullet[0] from the centre position and costs no ammo.
		On (EVENT_ID.ON_PLAYER_SHOOT, param => Shot (0, ArrayShotPosition[0], BULLET_TYPE.NORMAL));
		On (EVENT_ID.ON_PLAYER_SHOOT_RAY3, param => {
			if (GameState.currAmmoRay3 > 0) {
				// With three positions this fires the centre shot and the two turned ±8°, yet
				// spends a single round for all three.
				for (int i = 0; i < ArrayShotPosition.Length && i < 3; i++) {
					Shot (1, ArrayShotPosition[i], BULLET_TYPE.RAY3);
				}
				// The round is taken before saving, e.g. 5 becomes 4, and the >0 check keeps it
				// from going negative.
				SaveAmmo ("currAmmoRay3", --GameState.currAmmoRay3, EVENT_ID.ON_PLAYER_UPDATE_BULLET_RAY3);
			}
		});
		On (EVENT_ID.ON_PLAYER_SHOOT_ARTILLERY, param => {
			if (GameState.currAmmoArtillery > 0) {
				Shot (2, ArrayShotPosition[0], BULLET_TYPE.ARTILLERY);
				SaveAmmo ("currAmmoArtillery", --GameState.currAmmoArtillery, EVENT_ID.ON_PLAYER_UPDATE_BULLET_ARTILLERY);
			}
		});
		On (EVENT_ID.ON_PLAYER_SHOOT_ROCKET, param => {
			if (GameState.currAmmoRocket > 0) {
				Shot (3, ArrayShotPosition[0], BULLET_TYPE.ROCKET);
				SaveAmmo ("currAmmoRocket", --GameState.currAmmoRocket, EVENT_ID.ON_PLAYER_UPDATE_BULLET_ROCKET);
			}
		});
		On (EVENT_ID.ON_PLAYER_MOVE, param => {
			GameState.currPos = (int)param;
			// Only x changes, to the road's x; param must be a boxed int road index from 0 to 4.
			transform.position = new Vector3 (ArrayRoad[GameState.currPos].position.x, transform.position.y, transform.position.z);
		});
		On (EVENT_ID.ON_PLAYER_UPDATE_HEALTH, param => RestoreHP ());
		On (EVENT_ID.ON_PLAYER_RESPAWN, param => RestoreHP ());
		On (EVENT_ID.ON_REPLAY_GAME, param => RestoreHP ());
		On (EVENT_ID.ON_PLAYER_UPDATE_SHIELD, param => {
			// Stopping first restarts the full shieldTime instead of running two timers at once.
			StopCoroutine ("ShieldOn");
			StartCoroutine ("ShieldOn");
		});
	}

	void On(EVENT_ID id, System.Action<object> action){
		this.RegisterListener (id, (sender, param) => {
			if (gameObject.activeInHierarchy) {
				action (param);
			}
		});
	}

	void OnEnable(){
		// Every activation resets HP and drops the shield before announcing the spawn with maxHP.
		currHP = maxHP;
		SetShield (false);
		this.PostEvent (EVENT_ID.ON_PLAYER_SPAWN, maxHP);
	}

	void Shot(int bullet, Transform pos, BULLET_TYPE type){
		TankShot (ArrayBullet[bullet], pos, type);
		ParticleController.Instance.ShowEffect (EFFECT_TYPE.TANK_SHOT, pos);
		if (Ani_Controller) {
			Ani_Controller.Shot ();
		}
	}

	// Ammo is saved under the keys GameState and ItemController use.
	void SaveAmmo(string key, int ammo, EVENT_ID id){
		PlayerPrefs.SetInt (key, ammo);
		PlayerPrefs.Save ();
		this.PostEvent (id);
	}

	void RestoreHP(){
		currHP = maxHP;
		this.PostEvent (EVENT_ID.ON_PLAYER_CHANGE_HP, currHP);
	}

	public override void ChangeHP(float damage){
		// A dead tank takes no further damage, so ON_PLAYER_DEAD is posted once per life; e.g. 3
		// HP and 5 damage clamps to 0.
		if (isShield || GameState.isPauseGame || currHP <= 0) {return;}
		currHP = Mathf.Max (0, currHP - damage);
		ParticleController.Instance.ShowEffect (EFFECT_TYPE.TANK_GETHIT, transform);
		this.PostEvent (EVENT_ID.ON_PLAYER_CHANGE_HP, currHP);
		if (currHP <= 0) {
			this.PostEvent (EVENT_ID.ON_PLAYER_DEAD);
		}
	}

	IEnumerator ShieldOn(){
		SetShield (true);
		yield return new WaitForSeconds (shieldTime);
		SetShield (false);
	}

	void SetShield(bool on){
		isShield = on;
		if (Shield) {
			Shield.SetActive (on);
		}
	}
}
