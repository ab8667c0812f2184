using UnityEngine;
using System.Collections;

/// <summary>
/// The skill of the current tank: runs for its duration on ON_PLAYER_ACTIVE_SKILL, then frees the skill button.
/// </summary>
public class PlayerSkill : MonoBehaviour {

	[Header("Skill Stat")]
	public PLAYER_SKILL skill;
	public float duration;
	public GameObject Bullet;
	public Transform[] ArrayShotPosition;
	// Seconds between TURRET volleys.
	public float repeatRate;

	void Awake(){
		this.RegisterListener (EVENT_ID.ON_PLAYER_ACTIVE_SKILL, (sender, param) => {
			if (gameObject.activeInHierarchy) {
				StartCoroutine (ActiveSkill ());
			}
		});
	}

	IEnumerator ActiveSkill(){
		float timer = 0;
		if (skill == PLAYER_SKILL.SHIELD) {
			this.PostEvent (EVENT_ID.ON_PLAYER_UPDATE_SHIELD);
		} else {
			Fire ();
		}
		if (skill == PLAYER_SKILL.TURRET) {
			for (; timer + repeatRate < duration; timer += repeatRate) {
				yield return new WaitForSeconds (repeatRate);
				Fire ();
			}
		}
		yield return new WaitForSeconds (duration - timer);
		GameState.isUsingSkill = false;
	}

	void Fire(){
		foreach (Transform pos in ArrayShotPosition) {
			SimplePool.Spawn (Bullet, pos.position, pos.rotation);
		}
	}
}
