/*
 * Boss tank that fires in a loop from the moment it is enabled, and switches to a heavier
 * fixed-rate pattern once it gets angry. Each pattern is chosen by boss_type and indexes
 * ArrayBullet and ArrayShotPosition directly, so the prefab must supply enough entries for its
 * type. Each loop coroutine fires, waits, then starts a fresh copy of itself. StopAllCoroutines in
 * OnEnable, OnDisable and BossGetAnger is what ends the running loop.
 */
using UnityEngine;
using System.Collections;

public class BossController : EnemyController {

	public BOSS_TYPE boss_type;

	void OnEnable(){
		StopAllCoroutines ();
		isBossGetAngry = false;
		currHP = maxHP;
		// currTankSpeed is the DOMove duration in the inherited TankMove, so doubling it makes the
		// boss take twice as long to cross; for example, currEnemySpeed 5 gives a 10-second trip.
		currTankSpeed = GameState.currEnemySpeed * 2;
		ResetHPBar ();
		gameObject.GetComponent<BoxCollider> ().enabled = true;

		StopAllCoroutines ();
		StartCoroutine (DelayShotBoss ());
	}

	void OnDisable(){
		gameObject.GetComponent<BoxCollider> ().enabled = false;
		DG.Tweening.DOTween.Kill (this, false);
		StopAllCoroutines ();
	}

	protected override void BossGetAnger ()
	{
		// Stops the normal firing loop so that only the angry loop runs from here on.
		StopAllCoroutines ();
		StartCoroutine (DelayAngerShotBoss ());
	}

	IEnumerator DelayShotBoss(){
		switch (boss_type) {
		case BOSS_TYPE.BOSS_1:
			TankShot(ArrayBullet[0], ArrayShotPosition[0], BULLET_TYPE.NORMAL);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		case BOSS_TYPE.BOSS_2:
			TankShot(ArrayBullet[0], ArrayShotPosition[0], BULLET_TYPE.NORMAL);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		case BOSS_TYPE.BOSS_3:
			TankShot(ArrayBullet[0], ArrayShotPosition[0], BULLET_TYPE.NORMAL);
			TankShot(ArrayBullet[0], ArrayShotPosition[1], BULLET_TYPE.NORMAL);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		case BOSS_TYPE.BOSS_4:
			TankShot(ArrayBullet[0], ArrayShotPosition[0], BULLET_TYPE.NORMAL);
			TankShot(ArrayBullet[0], ArrayShotPosition[1], BULLET_TYPE.NORMAL);
			TankShot(ArrayBullet[0], ArrayShotPosition[2], BULLET_TYPE.NORMAL);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		}
		// Waits a random 0 to currEnemySpeed/2 seconds between volleys; for example, the wait
		// falls between 0 and 2.5 s when currEnemySpeed is 5.
		timer = Random.Range (0f, GameState.currEnemySpeed / 2);
		yield return new WaitForSeconds (timer);
		StartCoroutine (DelayShotBoss ());
	}

	IEnumerator DelayAngerShotBoss(){
		switch (boss_type) {
		case BOSS_TYPE.BOSS_1:
			TankShot(ArrayBullet[0], ArrayShotPosition[0], BULLET_TYPE.NORMAL);
			TankShot(ArrayBullet[0], ArrayShotPosition[1], BULLET_TYPE.NORMAL);
			TankShot(ArrayBullet[0], ArrayShotPosition[2], BULLET_TYPE.NORMAL);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		case BOSS_TYPE.BOSS_2:
			TankShot(ArrayBullet[1], ArrayShotPosition[1], BULLET_TYPE.ARTILLERY);
			TankShot(ArrayBullet[1], ArrayShotPosition[2], BULLET_TYPE.ARTILLERY);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		case BOSS_TYPE.BOSS_3:
			TankShot(ArrayBullet[1], ArrayShotPosition[2], BULLET_TYPE.ROCKET);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		case BOSS_TYPE.BOSS_4:
			// BOSS_4's angry volley needs at least five shot positions and two bullet prefabs.
			TankShot(ArrayBullet[1], ArrayShotPosition[3], BULLET_TYPE.ROCKET);
			TankShot(ArrayBullet[1], ArrayShotPosition[4], BULLET_TYPE.ROCKET);
			ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SHOT, ArrayShotPosition[0]);
			break;
		}
		yield return new WaitForSeconds (3.0f);
		StartCoroutine (DelayAngerShotBoss ());
	}
}
