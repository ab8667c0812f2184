using UnityEngine;

/// <summary>
/// Base of every tank: HP, shooting and, for enemies and bosses, death with score, energy and an item drop.
/// </summary>
public class TankController : MonoBehaviour {

	[Header("Tank Stat")]
	public TANK_TYPE tank_type;
	public float maxHP, currHP;
	public int point;
	public GameObject[] ArrayBullet;
	public Transform[] ArrayShotPosition;
	// Item prefabs indexed by ITEM_TYPE; NONE drops nothing.
	public GameObject[] ArrayItem;
	public AnimationController Ani_Controller;
	public UITexture HPBar;
	public bool isBossGetAngry;
	// Where the tank is heading; a dropped item moves on toward it.
	protected Transform target;

	// Registered in Awake because the subclasses hide OnEnable.
	protected virtual void Awake(){
		this.RegisterListener (EVENT_ID.ON_CLEAR_TANK, (sender, param) => SimplePool.Despawn (gameObject));
		this.RegisterListener (EVENT_ID.ON_STOP_GAME, (sender, param) => SimplePool.Despawn (gameObject));
		this.RegisterListener (EVENT_ID.ON_REPLAY_GAME, (sender, param) => SimplePool.Despawn (gameObject));
		this.RegisterListener (EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) => SimplePool.Despawn (gameObject));
	}

	public void ResetHPBar(){
		if (HPBar != null) {
			HPBar.fillAmount = currHP / maxHP;
		}
	}

	public void TankShot(GameObject bullet, Transform pos, BULLET_TYPE type){
		SimplePool.Spawn (bullet, pos.position, pos.rotation).GetComponent<BulletController> ().bullet_type = type;
	}

	protected virtual void BossGetAnger(){
	}

	public virtual void ChangeHP(float damage){
		// A dead tank takes no more hits, so it dies only once.
		if (currHP <= 0) {return;}
		ParticleController.Instance.ShowEffect (EFFECT_TYPE.TANK_GETHIT, transform);
		currHP -= damage;
		ResetHPBar ();
		if (currHP > 0) {
			if (tank_type == TANK_TYPE.BOSS && !isBossGetAngry && currHP < maxHP / 2) {
				isBossGetAngry = true;
				BossGetAnger ();
			}
			return;
		}
		ParticleController.Instance.ShowEffect (EFFECT_TYPE.TANK_DEATH, transform);
		SettingHandler.Instance.LoadSoundEffect (SOUND_TYPE.EXPLODE, transform.position);
		GameState.currEnegy = Mathf.Min (GameState.currEnegy + 1, GameState.maxEnegy);
		int item = Random.Range (0, System.Enum.GetValues (typeof(ITEM_TYPE)).Length);
		if (item != (int)ITEM_TYPE.NONE) {
			GameObject go = SimplePool.Spawn (ArrayItem[item], transform.position, Quaternion.identity);
			go.GetComponent<ItemController> ().ItemMove (target);
		}
		this.PostEvent (EVENT_ID.ON_ENEMY_DEAD, point);
		SimplePool.Despawn (gameObject);
	}
}
