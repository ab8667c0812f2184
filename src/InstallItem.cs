/*
 * Holds one app offered in the install-bonus list, parsed from a JSON entry whose values,
 * including the numeric id and point, all arrive as strings.
 */
using UnityEngine;

public class InstallItem {

	public int Id;
	public string AppName;
	public string Icon;
	public Texture2D IconTexture;
	public int Point;
	public string SchemeUrl;
	public string Bundle;
	public string PlayStore;
	public string AppleStore;

	public InstallItem(JSONObject json){
		// Id and Point go through int.Parse, which throws on a non-numeric string.
		Id = int.Parse(json.GetField("id").str);
		AppName = json.GetField("name_app").str;
		// Removing every backslash turns escaped slashes such as \/ into plain /.
		Icon = json.GetField("icon_app").str.Replace("\\", string.Empty);
		Point = int.Parse(json.GetField("point").str);
		SchemeUrl = json.GetField("scheme_url").str.Replace("\\", string.Empty);
		Bundle = json.GetField("bundle").str;
		PlayStore = json.GetField("android_url").str.Replace("\\", string.Empty);
		AppleStore = json.GetField("ios_url").str.Replace("\\", string.Empty);
	}
}
