/*
 * Forwards a button click to SDKManager.Instance to show the app list.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {

	public void Btn_ShowAppList_Click(){
		SDKManager.Instance.ShowAppList();
	}
}
