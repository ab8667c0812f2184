/*
 * Fetches one ad description from the ad server, downloads its assets one after another, and shows
 * them in a portrait or landscape UI chosen from the screen shape. RequestShow displays only after
 * the download chain has set IsDownloadDone; after a failed chain, RequestShow refetches instead
 * of showing. Separately, ShowAppList fetches a list of apps to install, loads their icons one at
 * a time and builds a scrollable bonus list. On resume, OnApplicationPause checks whether the app
 * picked from that list is now installed. Other scripts reach the manager through the static
 * Instance.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class SDKManager : MonoBehaviour {

	public static SDKManager Instance = null;

	public GameObject UI_Portrail;
	public GameObject UI_Landscape;

	private PlayVideo videoPlayer;
	private GameObject Anchor;
	public UITexture PlayMovie;
	private GameObject Btn_Close;
	public Material MovieMaterial;
	
	/// <summary>
	/// Set by a transport error, an empty download or an error in the ad-info request, and cleared
	/// when DownloadItem starts a new chain.
	/// </summary>
	private bool IsDownloadFail = false;
	/// <summary>
	/// Becomes true only after the last queued asset has arrived.
	/// </summary>
	public bool IsDownloadDone = false;
	public bool AdsAvail = false;

	public static string game_id = "galvovan.info.tankfortress";

	public const string BASE_URL_ADS = "https://games.adnetwork.example/";

	private SDKItem SdkItem;
	private string Path;

	/// <summary>
	/// Each entry is {type tag, url}, and DownloadId is the cursor GetFile advances through it.
	/// </summary>
	private List<string[]> DownloadList;
	private int DownloadId;

	private enum dType{
		VIDEO,
		IMAGE,
		ICON,
		TITLE,
		INFORMATION
	}

	private Texture ImageTexture;
	private Texture IconTexture;
	private Texture TitleTexture;
	private Texture InforTexture;

	//Var for Install Bonus
	public GameObject InstallBonusUIPrefab;
	public GameObject InstallBonusScrollPrefab;
	public GameObject InstallBonusItemPrefab;

	private GameObject InstallBonusUI;
	private GameObject InstallBonusScroll;

	AndroidJavaClass unityPlayer;
	AndroidJavaObject currentActivity;
	AndroidJavaClass supportAds;

	private List<InstallItem> listApp;
	/// <summary>
	/// Set when the player opens a store page from the bonus list, and cleared on resume once that
	/// bundle is found installed.
	/// </summary>
	public InstallItem checkApp = null;
	private int count;
	
	public bool enableInstallBonus = true;
	/// <summary>
	/// Multiplier applied to each app's Point for the label shown in the list.
	/// </summary>
	public int BonusRate = 1;

	//**********************************************

	void Awake()
	{
		// Only the first SDKManager to wake claims Instance; later ones still run but are not
		// reachable through it.
		if( Instance == null ) 
		{
			Instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		AdsAvail = false;
		// Keeps the manager and its running coroutines alive across scene loads.
		DontDestroyOnLoad(this);
		// The cache folder must exist before RequestData, because DownloadItem lists and clears
		// the files in Path.
		CheckDirectory();
		StartCoroutine(RequestData());
	}

	//**********************************************

	public void RequestADS(){

		// Starts a fresh fetch; when it returns data, DownloadItem resets both flags and the
		// previous textures.
		StartCoroutine(RequestData());
	}

	//**********************************************

	public void ShowAppList(){
		// Starts the app-list flow: fetch the list, load each icon, then build the bonus UI.
		StartCoroutine(CheckApp());
	}

	IEnumerator CheckApp(){
		
		// The request waits 5 seconds of scaled game time before it is sent.
		yield return new WaitForSeconds(5f);
		
		Debug.Log("/////////////REQUEST_DATA/////////////");
		
		var _wwwForm = new WWWForm();
		_wwwForm.AddField("game_id", game_id);
		
		var www = new WWW(BASE_URL_ADS + "api/get_apps", _wwwForm);
		yield return www;
		
		if (www.error != null) {
			
			Debug.Log(www.error);
			
		} 
		else {
			
			Debug.Log(www.text);
			
			JSONObject json = new JSONObject(www.text);
			
			// Only code "1000" rebuilds listApp; any other code or a transport error leaves
			// listApp as it was.
			if(json.GetField("code").str == "1000"){
				if(listApp != null){
					listApp.Clear();
				}
				listApp = new List<InstallItem>();
				
				JSONObject data = json.GetField("data");
				for(int i=0; i < data.Count; i++){
					InstallItem item = new InstallItem(data[i]);
					// Each icon path is prefixed with the base URL before it is loaded.
					item.Icon = BASE_URL_ADS + item.Icon;
					listApp.Add(item);
				}
			}
		}
		
		// The UI is built only when at least one app is listed.
		if(listApp != null && listApp.Count >=1) {
			StartCoroutine(PrepareAppItem(0));
		}
		
		Debug.Log("/////////////REQUEST_DATA/////////////");
	}

	//**********************************************

	IEnumerator PrepareAppItem(int id){

		// Icons load one at a time, each call restarting the coroutine with the next index; a
		// failed load leaves that IconTexture null and moves on. After the last index the UI is
		// built, so every icon has been attempted first.
		var www = new WWW(listApp[id].Icon);

		yield return www;

		if (www.error != null) {

		} 
		else {
			listApp[id].IconTexture = www.texture;
		}
		
		if(id < listApp.Count-1){
			StartCoroutine(PrepareAppItem(id+1));
		}
		else{
			Debug.Log("Prepare Done!");
			ShowInstallBonus();
		}	
	}

	//**********************************************

	private void ShowInstallBonus(){

		// Two prefabs are instantiated from Resources: the frame, and a separate scroll view whose
		// camera shows the list inside the frame.
		InstallBonusUI = Instantiate(Resources.Load("SDKPrefabs/InstallBonusUI") as GameObject);
		InstallBonusScroll = Instantiate(Resources.Load("SDKPrefabs/InstallBonusScroll") as GameObject);

		//Config_UI
		Transform itemContainer = InstallBonusScroll.transform.FindChild("Anchor").FindChild("ItemList");
		UIDraggableCamera scrollCam = InstallBonusScroll.transform.FindChild("InstallBonusCamera").GetComponent<UIDraggableCamera>();
		UIViewport scrollCamViewPort = InstallBonusScroll.transform.FindChild("InstallBonusCamera").GetComponent<UIViewport>();
		Transform resizeArea = InstallBonusUI.transform.FindChild("Anchor").FindChild("InstallBonus").FindChild("5.ViewPort");
		// The scroll camera's viewport is bounded by the frame's TopLeft and ButtomRight markers,
		// as seen through the frame's own camera.
		scrollCamViewPort.topLeft = resizeArea.FindChild("TopLeft");
		scrollCamViewPort.bottomRight = resizeArea.FindChild("ButtomRight");
		scrollCamViewPort.sourceCamera = InstallBonusUI.transform.FindChild("Camera").GetComponent<Camera>();

		// Each row sits 100 units below the one before it: rows 0, 1 and 2 are at y 0, -100 and
		// -200.
		float itemY = 0;
		//Config_Item
		for(int i=0; i < listApp.Count; i++){
			GameObject item = Instantiate(Resources.Load("SDKPrefabs/InstallBonus_Item") as GameObject);

			item.transform.parent = itemContainer;
			item.transform.localScale = new Vector3(1,1,1);
			item.transform.localPosition = new Vector3(0, itemY, 0);
			item.name = i.ToString();

			UIDragCamera itemDrag = item.GetComponentInChildren<UIDragCamera>();
			itemDrag.draggableCamera = scrollCam;

			UITexture[] itemTex = item.GetComponentsInChildren<UITexture>();
			UILabel[] itemLabel = item.GetComponentsInChildren<UILabel>();

			// The arrays follow hierarchy order: the second texture gets the icon, the first label
			// the name and the second label the points. With BonusRate 2 and Point 50 the label
			// reads "+ 100 Points".
			itemTex[1].mainTexture = listApp[i].IconTexture;
			itemLabel[0].text = listApp[i].AppName;
			itemLabel[1].text = "+ "+(BonusRate*listApp[i].Point).ToString()+" Points";

			// An installed app shows the 5.Deactive overlay and has its button disabled; that
			// overlay's UIDragCamera is linked too, so dragging on it still scrolls the list. An
			// app not installed gets an SDKButton instead.
			bool isInstall = CheckAppAndroid(listApp[i].Bundle);

			if(isInstall){
				item.transform.FindChild("5.Deactive").gameObject.SetActive(true);
				
				UIDragCamera[] itemDrag2 = item.GetComponentsInChildren<UIDragCamera>();
				itemDrag2[1].draggableCamera = scrollCam;

				UIButton itemButton = item.GetComponentInChildren<UIButton>();
				itemButton.enabled = false;
			}
			else{
				item.transform.FindChild("5.Deactive").gameObject.SetActive(false);
				UIButton itemButton = item.GetComponentInChildren<UIButton>();
				itemButton.gameObject.AddComponent<SDKButton>();
			}

			itemY -= 100;
		}

		Vector3 scroolPos = scrollCam.gameObject.transform.localPosition;
		scroolPos.y -= 350;
		scrollCam.gameObject.transform.localPosition = scroolPos;
	}

	/// <summary>
	/// Remembers the chosen app so OnApplicationPause can check its bundle when the player comes
	/// back from the store.
	/// </summary>
	public void Btn_InstallBonus_Click(int id){
		checkApp = listApp[id];
		Application.OpenURL(checkApp.PlayStore);
	}

	/// <summary>
	/// Destroys both UI roots and empties listApp; it is called by the close button and after a
	/// confirmed install.
	/// </summary>
	public void Btn_InstallBonus_Close_Click(){

		Destroy(InstallBonusUI);
		Destroy(InstallBonusScroll);

		InstallBonusUI = null;
		InstallBonusScroll = null;

		listApp.Clear();
	}

	//**********************************************

	private bool CheckAppAndroid(string bundle){
		// The activity and the helper class are looked up once and cached, and each call asks the
		// helper's CheckBundle whether the bundle is installed. AndroidJavaClass works only in the
		// Android player.
		if (unityPlayer == null && currentActivity == null) {
			unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}

		if (supportAds == null) {
			supportAds = new AndroidJavaClass("galvovan.info.gamesdk.SupportAds");
		}

		return supportAds.CallStatic<bool>("CheckBundle", bundle, currentActivity);
	}

	private bool CheckAppIOS(string url){
		return false;
	}

	public void OnCheckBundleDone(string str){
		Debug.Log("OnCheckBundleDone "+ str);
	}

	//**********************************************

	IEnumerator Test()
	{
		yield return new WaitForSeconds(10);
		RequestShow();
	}

	/// <summary>
	/// Posts game_id to the ad-info endpoint. A transport error marks the download as failed. A
	/// non-empty data array passes only its first entry to RequestInfor, which starts the asset
	/// chain; an empty array changes no flags.
	/// </summary>
	IEnumerator RequestData()
	{
		Debug.Log("-------------REQUEST_DATA-------------");
		
		var _wwwForm = new WWWForm();
		_wwwForm.AddField("game_id", game_id);
		Debug.Log(game_id);

		var www = new WWW(BASE_URL_ADS + "api/infoAdv", _wwwForm);
		yield return www;

		if (www.error != null) {

			Debug.LogError(www.error);
			IsDownloadFail = true;

		} 
		else {

			Debug.Log(www.data);

			JSONObject json = new JSONObject(www.data);

			if(json.GetField("data").Count == 0){
				Debug.Log("Ads No Data!");
			}
			else{
				RequestInfor(json["data"][0]);
				Debug.Log(json["data"][0]);
			}
		}

		Debug.Log("-------------REQUEST_DATA-------------");
	}

	//**********************************************

	private void RequestInfor(JSONObject json){
		// Replaces SdkItem, so the next show uses the newest ad's settings and assets.
		SdkItem = new SDKItem(json);
		DownloadItem();
	}

	/// <summary>
	/// Returns without showing while the downloads are still running, and after a failure it
	/// refetches instead, so the caller has to call again later. The layout follows
	/// SdkItem.IsPortrail, fixed when the ad was parsed.
	/// </summary>
	public void RequestShow(){

		Debug.Log("IsFail:"+IsDownloadFail+"/IsDone"+IsDownloadDone);

		if(IsDownloadFail){
			StartCoroutine(RequestData());
			return;
		}

		if(!IsDownloadDone){
			return;
		}

		if (SdkItem.IsPortrail)
			LoadPortrail();
		else
			LoadLandscape();
	}

	//**********************************************

	private void DownloadItem(){

		// The cache is emptied, both flags reset and the old textures destroyed before the new
		// queue starts.
		ClearFileInFolder(Path);

		DownloadList = new List<string[]>();
		DownloadId = 0;
		IsDownloadFail = false;
		IsDownloadDone = false;

		Destroy(ImageTexture);
		Destroy(IconTexture);
		Destroy(TitleTexture);
		Destroy(InforTexture);

		// The queue always has four entries: video or image first, then icon, title and info.
		if(SdkItem.IsPlayMovie) DownloadList.Add(new string[]{"video", SdkItem.VideoUrl});
		else DownloadList.Add(new string[]{"image", SdkItem.ImageUrl});
		DownloadList.Add(new string[]{"icon", SdkItem.IconUrl});
		DownloadList.Add(new string[]{"title", SdkItem.TitleUrl});
		DownloadList.Add(new string[]{"info", SdkItem.InforUrl});

		// Only the first download starts here; GetFile chains the rest.
		StartCoroutine(GetFile(DownloadList[DownloadId][0], DownloadList[DownloadId][1]));
	}

	/// <summary>
	/// Downloads one asset and, on success, starts the next entry, so assets load strictly in
	/// order. An error or an empty body sets IsDownloadFail and ends the chain, leaving later
	/// entries unfetched. Video bytes are written to video.ogv in the cache for PlayVideo to read;
	/// images are kept as textures.
	/// </summary>
	IEnumerator GetFile(string type, string url){
		var www = new WWW(url);
		
		yield return www;

		if (www.error != null) {
			Debug.Log(www.error+":"+url);
			IsDownloadFail = true;
		} 
		else {

			Debug.Log("Bytes - " + www.bytes.Length);

			if(www.bytes.Length < 1){
				IsDownloadFail = true;
				www.Dispose();
				yield break;
			}

			if(type == "video"){
				File.WriteAllBytes(Path+"video.ogv",www.bytes);
			}
			else if(type == "image"){
				ImageTexture = www.texture;
			}
			else if(type == "icon"){
				IconTexture = www.texture;
			}
			else if(type == "title"){
				TitleTexture = www.texture;
			}
			else if(type == "info"){
				InforTexture = www.texture;
			}

			DownloadId++;
			// With four entries, DownloadId values 1 to 3 start the next download, and reaching 4
			// marks completion.
			if(DownloadId <= DownloadList.Count-1){
				StartCoroutine(GetFile(DownloadList[DownloadId][0], DownloadList[DownloadId][1]));
			}
			else{
				IsDownloadDone = true;
				Debug.Log("Download Done!");
			}	
		}

		www.Dispose();
		www = null;
	}

	//**********************************************

	private void LoadPortrail(){

		// Builds the portrait UI from its prefab; the canvas survives scene loads until
		// Btn_Close_Click destroys it.
		Debug.Log("LoadPortrail");

		GameObject canvas = Instantiate(UI_Portrail, transform.position, transform.rotation);
		DontDestroyOnLoad(canvas);
		Anchor = canvas.transform.FindChild("Anchor").gameObject;
		PlayMovie = Anchor.transform.FindChild("Video").FindChild("PlayMovie").gameObject.GetComponent<UITexture>();
		UITexture BG = Anchor.transform.FindChild("Background").gameObject.GetComponent<UITexture>();
		UITexture Image = Anchor.transform.FindChild("ImageShow").gameObject.GetComponent<UITexture>();
		UITexture Icon = Anchor.transform.FindChild("IconShow").gameObject.GetComponent<UITexture>();
		UITexture Infor = Anchor.transform.FindChild("InforShow").gameObject.GetComponent<UITexture>();

		Btn_Close = Anchor.transform.FindChild("Btn_Close").gameObject;

		//Config Content
		if(SdkItem.IsPlayMovie){
			PlayMovie.gameObject.transform.parent.gameObject.SetActive(true);
			Image.gameObject.SetActive(false);

			// A 1024x576 frame has a 16:9 aspect ratio.
			PlayMovie.width = 1024;
			PlayMovie.height = 576;

			videoPlayer = PlayMovie.gameObject.AddComponent<PlayVideo>();
			videoPlayer.videoMat = MovieMaterial;
			videoPlayer.Path = Path+"video.ogv";
			videoPlayer.isLoop = true;
			videoPlayer.Play();
		}
		else{
			PlayMovie.transform.parent.gameObject.SetActive(false);
			Image.gameObject.SetActive(true);

			Image.mainTexture = ImageTexture;
		}

		//Config Button
		ConfigButton();

		//Config Image
		Icon.mainTexture = IconTexture;
		Infor.mainTexture = InforTexture;
		
		BG.color = SdkItem.BackgroundColor;

		//Config CloseTime
		StartCoroutine(CloseItem(SdkItem.CloseTime));
	}

	/// <summary>
	/// Polls realtimeSinceStartup every frame, so the wait ignores Time.timeScale and still ends
	/// while the game is paused with a zero time scale.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float delay)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start +delay)
		{
			yield return null;
		}
	}

	//**********************************************

	private void LoadLandscape(){
		
		Debug.Log("LoadPortrail");
		
		GameObject canvas = Instantiate(UI_Landscape, transform.position, transform.rotation);
		DontDestroyOnLoad(canvas);
		Anchor = canvas.transform.FindChild("Anchor").gameObject;
		PlayMovie = Anchor.transform.FindChild("Video").FindChild("PlayMovie").gameObject.GetComponent<UITexture>();
		UITexture BG = Anchor.transform.FindChild("Background").gameObject.GetComponent<UITexture>();
		UITexture Image = Anchor.transform.FindChild("ImageShow").gameObject.GetComponent<UITexture>();
		UITexture Icon = Anchor.transform.FindChild("IconShow").gameObject.GetComponent<UITexture>();
		UITexture Title = Anchor.transform.FindChild("TitleShow").gameObject.GetComponent<UITexture>();
		UITexture Infor = Anchor.transform.FindChild("InforShow").gameObject.GetComponent<UITexture>();

		Btn_Close = Anchor.transform.FindChild("Btn_Close").gameObject;

		//Config Content
		if(SdkItem.IsPlayMovie){
			PlayMovie.gameObject.transform.parent.gameObject.SetActive(true);
			Image.gameObject.SetActive(false);

			// 1184x666 keeps the same 16:9 ratio at a larger size for landscape.
			PlayMovie.width = 1184;
			PlayMovie.height = 666;

			videoPlayer = PlayMovie.gameObject.AddComponent<PlayVideo>();
			videoPlayer.videoMat = MovieMaterial;
			videoPlayer.Path = Path+"video.ogv";
			videoPlayer.isLoop = true;
			videoPlayer.Play();
		}
		else{
			PlayMovie.transform.parent.gameObject.SetActive(false);
			Image.gameObject.SetActive(true);

			Image.mainTexture = ImageTexture;
		}

		//Config Button
		ConfigButton();

		//Config Image
		Icon.mainTexture = IconTexture;
		Title.mainTexture = TitleTexture;
		Infor.mainTexture = InforTexture;

		// Landscape also tints the first two textures under Border with the button colour.
		UITexture[] Border = Anchor.transform.FindChild("Border").gameObject.GetComponentsInChildren<UITexture>();
		Border[0].color = SdkItem.ButtonColor;
		Border[1].color = SdkItem.ButtonColor;

		BG.color = SdkItem.BackgroundColor;

		//Config CloseTime
		StartCoroutine(CloseItem(SdkItem.CloseTime));
	}

	//**********************************************

	private void ConfigButton(){
		// The Store and MoreGame buttons use ButtonColor for normal and hover and ButtonPressColor
		// when pressed. EventDelegate.Set replaces any existing onClick handlers instead of adding
		// to them.
		UIButton Btn_Close_Cpn = Anchor.transform.FindChild("Btn_Close").gameObject.GetComponent<UIButton>();
		UIButton Btn_Store_Cpn = Anchor.transform.FindChild("Btn_Store").gameObject.GetComponent<UIButton>();
		UIButton Btn_MoreGame_Cpn = Anchor.transform.FindChild("Btn_MoreGame").gameObject.GetComponent<UIButton>();

		Btn_Store_Cpn.defaultColor = SdkItem.ButtonColor;
		Btn_Store_Cpn.hover = SdkItem.ButtonColor;
		Btn_Store_Cpn.pressed = SdkItem.ButtonPressColor;

		Btn_MoreGame_Cpn.defaultColor = SdkItem.ButtonColor;
		Btn_MoreGame_Cpn.hover = SdkItem.ButtonColor;
		Btn_MoreGame_Cpn.pressed = SdkItem.ButtonPressColor;

		EventDelegate.Set(Btn_Close_Cpn.onClick, Btn_Close_Click);
		EventDelegate.Set(Btn_Store_Cpn.onClick, Btn_Store_Click);
		EventDelegate.Set(Btn_MoreGame_Cpn.onClick, Btn_MoreGame_Click);
	}

	//**********************************************
	
	public void Btn_Close_Click(){
		// The next ad is requested before the canvas, the Anchor's parent, is destroyed, so a
		// later RequestShow can use the fresh download.
		StartCoroutine(RequestData());
		GameObject obj = Anchor.transform.parent.gameObject;
		Debug.Log(obj.name);
		Destroy(obj);
	}
	
	public void Btn_Store_Click(){
		Application.OpenURL("market://details?id="+SdkItem.StoreUrl);
	}
	public void Btn_MoreGame_Click(){
		Application.OpenURL(SdkItem.WebsiteUrl);
	}

	private float CalculateVideoHeight (){
		return 576f;
	}

	private Color ColorConvert(int X, int Y, int Z){
		return new Color(X/255f, Y/255f, Z/255f);
	}

	private Color ColorPressConvert(int X, int Y, int Z){
		int step = 20;
		if(Y+step < 255 && Z+step < 255){
			return new Color(X/255f, (Y+step)/255f, (Z+step)/255f);
		}
		else{
			return new Color(X/255f, Y/255f, Z/255f);
		}
	}

	//****************************************************

	private void ClearFileInFolder(string path){
		// Deletes only the files directly inside the folder, not any subfolders; GetFiles throws
		// if the folder does not exist.
		DirectoryInfo dir = new DirectoryInfo(path);
		foreach( FileInfo file in dir.GetFiles()) {
			file.Delete();
		}
	}

	//*********************************************************

	private IEnumerator CloseItem(float sec) {
		// Btn_Close is activated only after CloseTime seconds of real time have passed.
		yield return StartCoroutine( WaitForRealSeconds(sec) );
		Btn_Close.SetActive(true);
	}

	//**********************************************************
	
	void CheckDirectory(){
		// The cache lives under persistentDataPath, which persists between sessions.
		Path = Application.persistentDataPath +"/DataCache/";
		if(!Directory.Exists(Path)){
			Directory.CreateDirectory(Path);
		}
	}

	//**************************************************************

	void OnApplicationPause(bool pauseStatus){

		count++;

		// On resume, a bundle picked from the bonus list is checked. If it is installed, the bonus
		// UI closes and checkApp is cleared; otherwise checkApp stays set, so the next resume
		// checks again.
		if(!pauseStatus){
			Debug.Log("App sync when awake!");

			if(checkApp != null){


				bool isInstall = CheckAppAndroid(checkApp.Bundle);
				
				if(isInstall){
					Debug.Log("App Installed => Add Bonus!");
					Btn_InstallBonus_Close_Click();
					checkApp = null;
				}
				else{
					Debug.Log("Missing App!");
				}
			}
		}
	}
}
