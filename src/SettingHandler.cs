using UnityEngine;

/// <summary>
/// Settings window (music, sound, control side, language), the music and the sound effects.
/// </summary>
public class SettingHandler : MonoBehaviour {

	public static SettingHandler Instance = null;

	public GameObject SettingsWindow;
	public AudioSource BGM;
	// Clips indexed by SOUND_TYPE.
	public AudioClip[] ArraySound;

	void Awake(){
		if (Instance == null) {
			Instance = this;
		}
	}

	void Start(){
		this.RegisterListener (EVENT_ID.ON_OPEN_SETTINGS, (sender, param) => SettingsWindow.SetActive (true));
		BGM.volume = GameState.volumeBGM;
		BGM.Play ();
	}

	public void LoadSoundEffect(SOUND_TYPE type, Vector3 pos){
		AudioClip clip = (int)type < ArraySound.Length ? ArraySound[(int)type] : null;
		if (clip) {
			AudioSource.PlayClipAtPoint (clip, pos, GameState.volumeSFX);
		}
	}

	public void btn_CloseSettings_Click(){
		SettingsWindow.SetActive (false);
		this.PostEvent (EVENT_ID.ON_CLOSE_SETTINGS);
	}

	public void btn_Music_Click(){
		GameState.volumeBGM = GameState.volumeBGM > 0 ? 0 : 1;
		BGM.volume = GameState.volumeBGM;
		PlayerPrefs.SetFloat ("volumeBGM", GameState.volumeBGM);
		PlayerPrefs.Save ();
	}

	public void btn_Sound_Click(){
		GameState.volumeSFX = GameState.volumeSFX > 0 ? 0 : 1;
		PlayerPrefs.SetFloat ("volumeSFX", GameState.volumeSFX);
		PlayerPrefs.Save ();
	}

	// PlayHandler mirrors the controls for side 1 when the game resumes.
	public void btn_Control_Click(){
		GameState.control = GameState.control == 0 ? 1 : 0;
		PlayerPrefs.SetInt ("control", GameState.control);
		PlayerPrefs.Save ();
	}

	// English, Vietnamese, Japanese in turn: the three codes GameState accepts.
	public void btn_Language_Click(){
		switch (GameState.Language) {
		case SystemLanguage.English:
			GameState.Language = SystemLanguage.Vietnamese;
			break;
		case SystemLanguage.Vietnamese:
			GameState.Language = SystemLanguage.Japanese;
			break;
		default:
			GameState.Language = SystemLanguage.English;
			break;
		}
		PlayerPrefs.SetInt ("Language", (int)GameState.Language);
		PlayerPrefs.Save ();
		this.PostEvent (EVENT_ID.ON_CHANGE_LANGUAGE);
	}
}
