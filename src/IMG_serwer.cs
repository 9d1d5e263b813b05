/*
 * Downloads a news picture, a version number and a link from the configured addresses at start,
 * shows the picture on this object's material and opens the link when the object is clicked. The
 * three downloads run as separate coroutines, and each calls updateTextureAndLink when it
 * finishes, so the display settles after the last reply. A version that differs from the saved
 * NewsVersion pref sets the menu's new-news flag.
 */
using UnityEngine;
using System.Collections;

public class IMG_serwer : MonoBehaviour {
	public static IMG_serwer instance;
	
	private bool news = false;
	
	public Texture2D texture;
	
	public int version;
	public string linkAddress;
	
	public bool test;
	
	public string PicAdress;
	public string VerAdress;
	public string LnkAdress;

    public string PicAdress_Android;
    public string VerAdress_Android;
    public string LnkAdress_Android;
	
	public string PicAdress_TEST;
	public string VerAdress_TEST;
	public string LnkAdress_TEST;
	
	void Awake()
	{
		instance					= this;
		version 					= PlayerPrefs.GetInt("NewsVersion", 0);
		
		// When test is set, the three _TEST addresses replace the live ones before Start uses
		// them.
		if(test)
		{
			PicAdress				= PicAdress_TEST;
			VerAdress				= VerAdress_TEST;
			LnkAdress				= LnkAdress_TEST;
		}
	}
	
	void Start () 
	{
		if ( Application.internetReachability != NetworkReachability.NotReachable )
		{
			StartCoroutine(DownloadPic());
			StartCoroutine(DownloadVer());
			StartCoroutine(DownloadLnk());
		}
		else
		{
			texture = null;
		}
	}
	
	void Update () 
	{
		if(Input.GetMouseButtonDown(0))
		{
			RaycastHit hit 						= new RaycastHit();
			
			if(collider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100.0f))
			{
				if(texture != null && linkAddress != null)
				{
					FlurryWrapper.logEvent("News launched", false);
					
					// Links that begin with this prefix open through the OS; any other link,
					// including one shorter than the prefix, opens in the in-app web view.
					string itunesPrefix					= "http://itunes.apple.com";
					string linkPrefix					= string.Empty;
					
					if(itunesPrefix.Length <= linkAddress.Length)
					{
						linkPrefix						= linkAddress.Substring(0, itunesPrefix.Length);
					}
					if(itunesPrefix != linkPrefix)
					{
						EtceteraBinding.showWebPage(linkAddress, true);
					}
					else
					{
						Application.OpenURL(linkAddress);
					}
				}
			}
		}
	}
	
	IEnumerator DownloadPic()
	{
        // The changing query value makes each request address distinct, so a cached reply is not
        // reused.
        WWW www                           = new WWW(PicAdress + "?dummy=" + Time.time);
		yield return www;
		if(www.error == null)
		{
			texture 					  = www.texture;
		}
		else
		{
			Debug.Log(www.error);
		}
		www 							  = null;
		updateTextureAndLink();
		yield return null;
	}
	
	IEnumerator DownloadVer()
	{
        WWW www                           = new WWW(VerAdress + "?dummy=" + Time.time);
		yield return www;
		
		if(www.error == null)
		{
			int newVersion;
			// A non-numeric reply keeps the version read from PlayerPrefs.
			if(int.TryParse(www.text, out newVersion))
				version 				  = newVersion;
		}
		else
		{
			Debug.Log(www.error);
		}
		www 							  = null;
		updateTextureAndLink();
		yield return null;
	}
	
	IEnumerator DownloadLnk()
	{
        WWW www                           = new WWW(LnkAdress + "?dummy=" + Time.time);
		yield return www;
		
		if(www.error == null)
		{
			linkAddress 				  = www.text;
		}
		else
		{
			Debug.Log(www.error);
		}
		www 							  = null;
		updateTextureAndLink();
		yield return null;
	}

	void updateTextureAndLink()
	{
		// Shows the picture only when both texture and link are present; otherwise it clears the
		// texture and the flag. With no saved pref, version starts at 0 but is compared with -1,
		// so the flag is set.
		if(texture != null && linkAddress != null)
		{
			renderer.material.SetTexture("_MainTex", texture);
			
			if(version != PlayerPrefs.GetInt("NewsVersion", -1))
			{
				GameStatusMENU.instance.FlagNewNews = true;
			}
		}
		else
		{
			GameStatusMENU.instance.FlagNewNews = false;
			renderer.material.SetTexture("_MainTex", null);
		}
	}
}
