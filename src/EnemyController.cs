/*
 * Ordinary enemy tank: each enable restores full HP, takes its travel time from GameState and
 * schedules one shot after a random delay of 0 to currEnemySpeed/2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class EnemyController : TankController {

	[Header("Enemy Stat")]
	protected float timer;
	protected float currTankSpeed;

	void OnEnable(){
		currHP = maxHP;
		currTankSpeed = GameState.currEnemySpeed;
		ResetHPBar ();
		gameObject.GetComponent<BoxCollider> ().enabled = true;

		StopAllCoroutines ();
		StartCoroutine (DelayShot ());
	}

	void OnDisable(){
		gameObject.GetComponent<BoxCollider> ().enabled = false;
		DG.Tweening.DOTween.Kill (this, false);
		StopAllCoroutines ();
	}

	public void TankMove(Transform target){
		this.target = target;
		// The second DOMove argument is a duration, so the tank arrives in currTankSpeed seconds
		// whatever the distance; SetId(this) lets the DOTween.Kill in OnDisable cancel the tween.
		gameObject.transform.DOMove (target.position, currTankSpeed)
			.SetEase (Ease.Linear)
			.OnComplete(() => {
				SimplePool.Despawn (gameObject);
			}).SetId(this);
	}

	IEnumerator DelayShot(){
		timer = Random.Range (0f, GameState.currEnemySpeed / 2);
		yield return new WaitForSeconds (timer);
		TankShot (ArrayBullet[0], ArrayShotPosition[0], BULLET_TYPE.NORMAL);
		ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
		Ani_Controller.Shot ();
	}
}
