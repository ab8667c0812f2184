/*
 * Area damage spawned by artillery and rocket bullets: it lives for timer seconds, damages tanks
 * on the side opposite its tag and destroys opposing bullets inside it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplosionController : MonoBehaviour {
	public float damage;
	List<string> ListObjectHit;
	bool isPlayerGetHit;
	[SerializeField]
	[Header("Explosion Stat")]
	[Range(0f, 10f)]
	public float timer = 1;

	void OnEnable(){
		// The hit records are rebuilt on every enable because the object is pooled.
		ListObjectHit = new List<string>();
		isPlayerGetHit = false;
		StartCoroutine (Despawn (timer));
	}

	public void OnTriggerStay(Collider other)
	{
		switch (gameObject.tag) {
		case "PlayerBullet":
			if (other.tag == "Enemy") {
				string hitName = other.name;
				bool isExist = false;
				// OnTriggerStay runs every physics step, so enemies are remembered by name and
				// damaged once per blast; enemies that share a name count as one.
				foreach (string item in ListObjectHit) {
					if(hitName == item){
						isExist = true;
					}
				}
				if(isExist){return;}
				ListObjectHit.Add(hitName);
				ExplosionHit (other.gameObject);
			}else if(other.tag == "EnemyBullet"){
				SimplePool.Despawn (other.gameObject);
			}
			break;
		case "EnemyBullet":
			if (other.tag == "Player") {
				if(isPlayerGetHit){return;}
				isPlayerGetHit = true;
				ExplosionHit (other.gameObject);
			}else if(other.tag == "PlayerBullet"){
				SimplePool.Despawn (other.gameObject);
			}
			break;
		}
	}

	void ExplosionHit(GameObject go){
		go.GetComponent<TankController> ().ChangeHP (damage);
	}

	IEnumerator Despawn(float sec){
		yield return new WaitForSeconds (sec);
		SimplePool.Despawn (gameObject);
	}
}
