using UnityEngine;

/// <summary>
/// Shows the leaderboard and the achievements that the Home buttons ask for.
/// </summary>
public class LeaderboardHandler : MonoBehaviour {

	public static LeaderboardHandler Instance = null;

	void Awake(){
		if (Instance == null) {
			Instance = this;
		}
	}

	void Start(){
		this.RegisterListener (EVENT_ID.ON_SHOW_LEADERBOARD, (sender, param) => Social.ShowLeaderboardUI ());
		this.RegisterListener (EVENT_ID.ON_SHOW_ACHIEVEMENT, (sender, param) => Social.ShowAchievementsUI ());
	}
}
