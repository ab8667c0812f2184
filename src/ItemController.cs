/*
 * Pickup that slides toward a target and applies its reward when the player touches it. Coins and
 * ammo change GameState and are saved to PlayerPrefs, while health and shield are only announced
 * by event for other listeners to apply.
 */
using UnityEngine;
using DG.Tweening;

public class ItemController : MonoBehaviour {

	public ITEM_TYPE item_type;
	
	void OnEnable(){
		this.RegisterListener (EVENT_ID.ON_STOP_GAME, (sender, param) => {
			SimplePool.Despawn(gameObject);
		});
		this.RegisterListener (EVENT_ID.ON_REPLAY_GAME, (sender, param) => {
			SimplePool.Despawn(gameObject);
		});
	}

	void OnDisable(){
		DOTween.Kill (this, false);
		this.RemoveListener (EVENT_ID.ON_STOP_GAME, (sender, param) => {
			SimplePool.Despawn(gameObject);
		});
		this.RemoveListener (EVENT_ID.ON_REPLAY_GAME, (sender, param) => {
			SimplePool.Despawn(gameObject);
		});
	}

	public void ItemMove(Transform target){
		// The travel time is currEnemySpeed seconds, matching enemy tanks, and an item that
		// reaches its target without being picked up is returned to the pool.
		gameObject.transform.DOMove (target.position, GameState.currEnemySpeed)
			.SetEase (Ease.Linear)
			.OnComplete(() => {
				SimplePool.Despawn(gameObject);
			}).SetId(this);
	}

	void OnTriggerEnter(Collider other){
		if (other.tag != "Player") {return;}
		switch (item_type) {
		case ITEM_TYPE.COIN:
			// Each coin pickup adds 10, so 40 becomes 50, and the new total is written under
			// "coin".
			GameState.coin += 10;
			PlayerPrefs.SetInt("coin",GameState.coin);
			this.PostEvent(EVENT_ID.ON_UPDATE_COIN);
			break;
		case ITEM_TYPE.HEALTH:
			this.PostEvent(EVENT_ID.ON_PLAYER_UPDATE_HEALTH);
			break;
		case ITEM_TYPE.SHIELD:
			this.PostEvent(EVENT_ID.ON_PLAYER_UPDATE_SHIELD);
			break;
		case ITEM_TYPE.BULLET_RAY3:
			GameState.currAmmoRay3++;
			PlayerPrefs.SetInt("currAmmoRay3",GameState.currAmmoRay3);
			this.PostEvent(EVENT_ID.ON_PLAYER_UPDATE_BULLET_RAY3);
			break;
		case ITEM_TYPE.BULLET_ARTILLERY:
			GameState.currAmmoArtillery++;
			PlayerPrefs.SetInt("currAmmoArtillery",GameState.currAmmoArtillery);
			this.PostEvent(EVENT_ID.ON_PLAYER_UPDATE_BULLET_ARTILLERY);
			break;
		case ITEM_TYPE.BULLET_ROCKET:
			GameState.currAmmoRocket++;
			PlayerPrefs.SetInt("currAmmoRocket",GameState.currAmmoRocket);
			this.PostEvent(EVENT_ID.ON_PLAYER_UPDATE_BULLET_ROCKET);
			break;
		}
		PlayerPrefs.Save ();
		// Killing the tween first keeps its OnComplete from despawning the item a second time.
		DOTween.Kill (this, false);
		SimplePool.Despawn(gameObject);
	}
}
