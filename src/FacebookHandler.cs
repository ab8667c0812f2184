/*
 * Signs a player in to Facebook with public profile and email read permissions and posts a
 * screenshot of the game to their photos. OnShareScreenShot shares at once when already signed in;
 * otherwise it signs in first and passes the share as Login's success callback, so an error or a
 * cancel shares nothing. The share captures the screen, reads the file back from the persistent
 * data path and uploads it as the form's image field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;

/// <summary>
/// Facebook sign-in with read permissions and sharing a screenshot of the game.
/// </summary>
public class FacebookHandler : MonoBehaviour {

	public static FacebookHandler Instance = null;

	const string screenShotFile = "ScreenShot_Share.png";

	/// <summary>
	/// The first handler to wake becomes Instance; later ones keep running without it.
	/// </summary>
	void Awake(){
		if (Instance == null) {
			Instance = this;
		}
		if (!FB.IsInitialized) {
			FB.Init ();
		}
	}

	public void FacebookLoginWithRead(){
		Login (null);
	}

	// onSuccess runs only when the sign-in succeeds.
	void Login(System.Action onSuccess){
		FB.LogInWithReadPermissions (new List<string> { "public_profile", "email" }, result => {
			if (!string.IsNullOrEmpty (result.Error)) {
				Debug.Log ("Facebook login error: " + result.Error);
			} else if (result.Cancelled) {
				Debug.Log ("Facebook login cancelled");
			} else {
				Debug.Log ("Facebook login success");
				if (onSuccess != null) {
					onSuccess ();
				}
			}
		});
	}

	public void OnShareScreenShot(){
		if (FB.IsLoggedIn) {
			StartCoroutine (ShareScreenShot ());
		} else {
			Login (() => StartCoroutine (ShareScreenShot ()));
		}
	}

	IEnumerator ShareScreenShot(){
		Application.CaptureScreenshot (screenShotFile);
		// The screenshot is written at the end of the frame.
		yield return new WaitForEndOfFrame ();
		byte[] bytes = File.ReadAllBytes (Path.Combine (Application.persistentDataPath, screenShotFile));
		WWWForm form = new WWWForm ();
		form.AddBinaryData ("image", bytes, screenShotFile);
		FB.API ("me/photos", HttpMethod.POST, result => {
			Debug.Log ("Facebook share: " + (string.IsNullOrEmpty (result.Error) ? result.RawResult : result.Error));
		}, form);
	}
}
