/*
 * Hands its object back to SimplePool timer seconds after each enable, unless timer is zero;
 * disabling first cancels the pending hand-back.
 */
using UnityEngine;
using System.Collections;

public class DespawnAfterSeconds : MonoBehaviour {
    [SerializeField]
    [Range(0, 10f)]
    public float timer = 1;

    void OnEnable() {
        if(timer != 0) {
            StartCoroutine( Despawn(timer) );
        }
    }

    void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator Despawn( float sec ) {
        yield return new WaitForSeconds( sec );
        SimplePool.Despawn(gameObject);
    }
}
