/*
 * Collects the child Animation components whose clip name contains "Ban" and plays or stops them
 * as a group; Shot starts only the idle ones, so repeated calls don't restart a running clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationController : MonoBehaviour {
	Animation[] Ani;
	List<Animation> ListShot;

	void Start () {
		Init ();
	}
	
	public void Init(){
		ListShot = new List<Animation> ();
		Ani = gameObject.GetComponentsInChildren<Animation> ();
		foreach (Animation an in Ani) {
			if(an.clip != null && an.clip.name.Contains("Ban")){
				ListShot.Add (an);
			}
		}	
	}

	public void Shot(){
		// The list is rebuilt on demand, so Shot also works if it is called before Start has run.
		if (ListShot == null || ListShot.Count < 1) {
			Init();
		}
		for (int i=0; i<ListShot.Count; i++) {
			if (!ListShot [i].isPlaying) {
				ListShot [i].Play ();
            }
        }
	}

	public void Stop(){
		if (ListShot == null) {
			return;
		}
		for (int i=0; i<ListShot.Count; i++) {
			if (ListShot[i] != null) {
				ListShot[i].Stop();
			}
		}
	}
}
