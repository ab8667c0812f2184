/*
 * Posts ON_ENEMY_ESCAPE when an Enemy-tagged collider enters this border while the game isn't
 * paused.
 */
using UnityEngine;

public class BoderController : MonoBehaviour {

	public void OnTriggerEnter(Collider other)
	{
		if(!GameState.isPauseGame){
			if(other.tag == "Enemy")
			{
				this.PostEvent(EVENT_ID.ON_ENEMY_ESCAPE);
			}
		}
	}		
}
