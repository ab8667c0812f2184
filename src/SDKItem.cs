/*
 * Describes one ad, read from a JSON object: its orientation, taken from the current screen;
 * whether it plays a video or shows an image; three colours; its asset and store URLs; and a close
 * delay. A parse error inside the constructor is logged, and every field after the failing one
 * keeps its default.
 */
using UnityEngine;

public class SDKItem {

	public int Id;

	public bool IsPortrail;
	public bool IsPlayMovie;

	public Color BackgroundColor;
	public Color ButtonColor;
	public Color ButtonPressColor;

	public string VideoUrl;
	public string ImageUrl;
	public string IconUrl;
	public string TitleUrl;
	public string InforUrl;
	public string StoreUrl;
	public string WebsiteUrl;

	public float CloseTime;

	public SDKItem(){
		// Portrait whenever width is not greater than height: 1080x1920 gives 0.5625, so portrait,
		// and a square screen also counts as portrait.
		if(((float)Screen.width / Screen.height) > 1.0f) IsPortrail = false;
		else IsPortrail = true;
	}

	public SDKItem(JSONObject json){

		try{
			if(((float)Screen.width / Screen.height) > 1.0f) IsPortrail = false;
			else IsPortrail = true;

			// A PlayVideo value printing as 0 selects the image, and any other value selects the
			// video; only the URL for the chosen kind is filled in.
			if(json["PlayVideo"].ToString() == "0"){
				IsPlayMovie = false;
				ImageUrl = json["ImageUrl"].str.Replace(@"\/", "/");
			}
			else{
				IsPlayMovie = true;
				VideoUrl = json["VideoUrl"].str.Replace(@"\/", "/");
			}

			BackgroundColor = hexToColor(json["BackgroundColor"].str);
			ButtonColor = hexToColor(json["ButtonColor"].str);
			ButtonPressColor = hexToColor(json["ButtonPressColor"].str);

			IconUrl = json["IconUrl"].str.Replace(@"\/", "/");
			TitleUrl = json["TitleUrl"].str.Replace(@"\/", "/");
			InforUrl = json["InforUrl"].str.Replace(@"\/", "/");

			StoreUrl = json["StoreUrl_Android"].str.Replace(@"\/", "/");
			WebsiteUrl = json["WebsiteUrl"].str.Replace(@"\/", "/");

			// The invariant culture makes "2.5" read as 2.5 on any device locale; if parsing
			// fails, TryParse leaves CloseTime at 0.
			float.TryParse(json["CloseTime"].str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out CloseTime);
		}
		catch(System.Exception e){
			Debug.Log(e);
		}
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
	
	/// <summary>
	/// Strips "0x" and "#", then reads pairs RR GG BB, and AA only when exactly 8 digits remain;
	/// "#FF8000" gives 255, 128, 0 with alpha 255. Fewer than 6 digits make Substring throw.
	/// </summary>
	public static Color hexToColor(string hex){

		hex = hex.Replace ("0x", string.Empty);
		hex = hex.Replace ("#", string.Empty);
		byte a = 255;
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		
		if(hex.Length == 8)
		{
			a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
		}


		
		// Color32 converts implicitly to Color, with each byte divided by 255.
		return new Color32 (r, g, b,a);
	}
}
