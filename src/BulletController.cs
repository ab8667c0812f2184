/*
 * Drives a pooled projectile. On each enable it clears its trail, schedules its own despawn after
 * timeDespawn seconds, pushes itself forward, and listens for the play, stop and replay events so
 * it can return to the pool. Collisions are resolved by the bullet's own tag, so player and enemy
 * bullets share this script and only damage the opposite side. NORMAL and RAY3 bullets damage the
 * TankController they hit, while ARTILLERY and ROCKET bullets spawn an Explosion prefab that
 * carries the damage instead.
 */
using UnityEngine;
using System.Collections;

public class BulletController : MonoBehaviour {

	[Header("Bullet Stat")]
	public BULLET_TYPE bullet_type;
	public float force;
	public float timeDespawn;
	public float damage;
	public GameObject Explosion;
	private float trailTimer;
	public TrailRenderer _trail;
	private Rigidbody rig;

	void Awake(){
		if (_trail) {
			// Stores the configured trail length so ResetTrails can restore it after clearing.
			trailTimer = _trail.time;
		}
		rig = gameObject.GetComponent<Rigidbody> ();
	}

	public void OnEnable() {
		if (_trail) {
			StartCoroutine(ResetTrails());
		}
		StartCoroutine (Despawn ());
		// ForceMode.Acceleration ignores the Rigidbody's mass, so force alone sets the launch
		// strength.
		rig.AddForce(transform.forward * force, ForceMode.Acceleration);
		SettingHandler.Instance.LoadSoundEffect (SOUND_TYPE.BULLET_LAUCH, transform.localPosition);

		this.RegisterListener (EVENT_ID.ON_PLAY_GAME, (sender, param) => {
			ClearBullet();
		});

		this.RegisterListener (EVENT_ID.ON_STOP_GAME, (sender, param) => {
			ClearBullet();
		});
		this.RegisterListener (EVENT_ID.ON_REPLAY_GAME, (sender, param) => {
			ClearBullet();
		});
	}

	public void OnDisable() {
		this.RemoveListener (EVENT_ID.ON_PLAY_GAME, (sender, param) => {
			ClearBullet();
		});
		
		this.RemoveListener (EVENT_ID.ON_STOP_GAME, (sender, param) => {
			ClearBullet();
		});
		this.RemoveListener (EVENT_ID.ON_REPLAY_GAME, (sender, param) => {
			ClearBullet();
		});
	}

	void ClearBullet(){
		SimplePool.Despawn (gameObject);
	}

	void OnTriggerEnter(Collider other){
		if (GameState.isPauseGame) {return;}
		switch (gameObject.tag) {
		case "PlayerBullet":
			if (other.tag == "Wall") {
				SimplePool.Despawn (gameObject);
			} else if (other.tag == "Enemy" || other.tag == "Plane") {
				BulletHit(other.gameObject);
			} else if(other.tag == "EnemyBullet"){
				// A normal bullet is destroyed by any opposing bullet, and a rocket only by
				// another rocket; RAY3 and ARTILLERY bullets pass through opposing bullets.
				if(bullet_type == BULLET_TYPE.NORMAL){
					ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_NORMAL,gameObject.transform);
					SettingHandler.Instance.LoadSoundEffect(SOUND_TYPE.SFX_SHOT, transform.localPosition);
					SimplePool.Despawn (gameObject);
				}
				else if(bullet_type == BULLET_TYPE.ROCKET){
					if(other.gameObject.GetComponent<BulletController>().bullet_type == BULLET_TYPE.ROCKET){
						ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_ROCKET,gameObject.transform);
						SettingHandler.Instance.LoadSoundEffect(SOUND_TYPE.SFX_SHOT, transform.localPosition);
						SimplePool.Despawn (gameObject);
					}
				}
			}
			break;
		case "EnemyBullet":
			// Objects tagged Plane must also carry a TankController, because BulletHit looks one
			// up on them.
			if (other.tag == "Player" || other.tag == "Plane") {
				BulletHit(other.gameObject);
			} else if(other.tag == "PlayerBullet") {
				if(bullet_type == BULLET_TYPE.NORMAL){
					ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_NORMAL,gameObject.transform);
					SettingHandler.Instance.LoadSoundEffect(SOUND_TYPE.SFX_SHOT, transform.localPosition);
					SimplePool.Despawn (gameObject);
				}
				else if(bullet_type == BULLET_TYPE.ROCKET){
					if(other.gameObject.GetComponent<BulletController>().bullet_type == BULLET_TYPE.ROCKET){
						ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_ROCKET,gameObject.transform);
						SettingHandler.Instance.LoadSoundEffect(SOUND_TYPE.SFX_SHOT, transform.localPosition);
						SimplePool.Despawn (gameObject);
					}
				}
			}
			break;
		}
	}

	void BulletHit(GameObject go){
		switch (bullet_type) {
		case BULLET_TYPE.NORMAL:
			go.GetComponent<TankController>().ChangeHP(damage);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_NORMAL, gameObject.transform);
			break;
		case BULLET_TYPE.RAY3:
			go.GetComponent<TankController>().ChangeHP(damage);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_NORMAL, gameObject.transform);
			break;
		case BULLET_TYPE.ARTILLERY:
			if(Explosion){
				// The explosion is dropped to ground height (y = 0) at the bullet's x and z.
				Vector3 pos = new Vector3(transform.position.x,0,transform.position.z);
				GameObject go_explosion = SimplePool.Spawn (Explosion, pos, Quaternion.identity);
				// Copying this bullet's tag tells ExplosionController which side the blast may
				// damage.
				go_explosion.tag = gameObject.tag;
				go_explosion.GetComponent<ExplosionController>().damage = damage;
				ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_ARTILLERY, go_explosion.transform);
			}
			break;
		case BULLET_TYPE.ROCKET:
			if(Explosion){
				Vector3 pos = new Vector3(transform.position.x,0,transform.position.z);
				GameObject go_explosion = SimplePool.Spawn (Explosion, pos, Quaternion.identity);
				go_explosion.tag = gameObject.tag;
				go_explosion.GetComponent<ExplosionController>().damage = damage;
				ParticleController.Instance.ShowEffect(EFFECT_TYPE.BULLET_ROCKET, gameObject.transform);
			}
			break;
		}
		// Every hit returns the bullet to the pool, including an area bullet with no Explosion
		// assigned, which then deals no damage.
		SimplePool.Despawn (gameObject);
	}

	IEnumerator Despawn(){
		yield return new WaitForSeconds (timeDespawn);
		// Stops any still-pending trail reset before the object goes back to the pool.
		StopAllCoroutines ();
		SimplePool.Despawn (gameObject);
	}

	IEnumerator ResetTrails () {
		// Zeroing the trail for one frame erases the streak left from the bullet's previous
		// position when it is reused.
		_trail.time = 0.0f;
		yield return new WaitForEndOfFrame ();
		_trail.time = trailTimer;
	}
}
