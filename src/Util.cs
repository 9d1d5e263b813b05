/*
 * Static helpers for Unity code. They cover a signed angle, float interpolation, lookups that
 * throw when an object is missing, dates stored in PlayerPrefs as en-US strings, the app's
 * Documents path, and capturing a camera image and saving it to the photo album through
 * EtceteraWrapper.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;

public static class Util
{
	public static float Angle(Vector3 from, Vector3 to)
	{
	    // The sign comes from the y of the cross product. For example, forward to right gives +90
	    // and forward to left gives -90.
	    return Vector3.Angle(to, from) * (Vector3.Cross(from, to).y < 0 ? -1 : 1);
	}

	public static bool Approximately(float a, float b, float epsilon)
	{
	    return Mathf.Abs(a - b) < epsilon;
	}

	public static float Lerp(float a, float b, float t)
	{
	    // t is not clamped, unlike Mathf.Lerp, so a = 0, b = 10 and t = 2 give 20.
	    return (1 - t) * a + b * t;
	}
	
	public static float Slerp(float a, float b, float t)
	{
		// Eases out by mapping t through sin(t·π/2), so t = 0.5 moves about 0.707 of the way.
		float st = Mathf.Sin(t * Mathf.PI * 0.5f);
		return Mathf.Lerp(a, b, st);
	}
	
	public static GameObject Find(string name)
	{
		GameObject result = GameObject.Find(name);
		if(result == null) throw new Exception("Brakuje obiektu: " + name);
		
		return result;
	}

	public static Component FindObjectOfType( System.Type type )
	{
		UnityEngine.Object result = UnityEngine.Object.FindObjectOfType(type);
		if( result == null ) throw new MissingComponentException("Brakuje obiektu o typie " + type.Name);
		
		return (Component)result;
	}
	
	public static GameObject FindGameObjectWithTag(string tag)
	{
		GameObject result = GameObject.FindWithTag(tag);
		if(result == null) throw new MissingComponentException("Brakuje obiektu o tagu " + tag);
		
		return result;
	}
	
	public static TimeSpan GetPassedTimeSinceLastTime(string strTimeID)
	{
		CultureInfo cCultureInfo = new CultureInfo("en-US");
		// If no time is saved, the default is now, so the result is close to zero.
		string strTimeSavedAsString = PlayerPrefs.GetString(strTimeID, DateTime.Now.ToString(cCultureInfo.DateTimeFormat));
		DateTime dtTimeSaved;
		try
		{
			// parse saved date time from string format
			dtTimeSaved = DateTime.Parse( strTimeSavedAsString, cCultureInfo);
			
			// return the time difference
			return DateTime.Now.Subtract(dtTimeSaved);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);
			// A parse failure is logged and returns a zero span instead of throwing.
			return new TimeSpan(0,0,0);
		}			
	}
	
	public static TimeSpan GetTimeToDate( string strTimeID, string strDefaultDate )
	{
		CultureInfo cCultureInfo = new CultureInfo("en-US");
		string strTimeSavedAsString = PlayerPrefs.GetString(strTimeID, strDefaultDate);
		
		try
		{
			// parse saved date time from string format
			DateTime dtTimeSaved = DateTime.Parse( strTimeSavedAsString, cCultureInfo);
			
			// return the time difference
			return dtTimeSaved.Subtract(DateTime.Now);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Nie udało sie wczytywanie date wyjscia = " + e.Message);
			return new TimeSpan(0,0,0);
		}		

	}	
	
	public static void SaveTime(string strTimeID, DateTime cDate)
	{		
		//Used for culture information
		CultureInfo cCultureInfo = new CultureInfo("en-US");
		
		// format current time to string output
		PlayerPrefs.SetString( strTimeID, cDate.ToString(cCultureInfo.DateTimeFormat) );			
	}
	
	public static string GetMasterPath()
	{		
		// Drops the last 5 characters and then everything from the last slash, then appends
		// /Documents/. For example, /a/App.app/Data becomes /a/Documents/.
		string strResult = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		strResult = strResult.Substring( 0,  strResult.LastIndexOf( '/' ) );
		strResult += "/Documents/";
	   	return (strResult);	
	} 
	
	public static Texture2D GetScreenShot(Camera coCamera, int nWidth, int nHeight, int nDepthBuffer)
	{
		RenderTexture currentRenderTexture = RenderTexture.GetTemporary(nWidth, nHeight, nDepthBuffer);
		// The temporary texture is made active so that ReadPixels reads what the camera renders
		// into it.
		RenderTexture.active = currentRenderTexture;
		
		coCamera.targetTexture = currentRenderTexture;
		
		if(nWidth != Screen.width || nHeight != Screen.height)
			coCamera.ResetAspect();
		
		coCamera.Render();			
		Texture2D sceneShot = new Texture2D(currentRenderTexture.width, currentRenderTexture.height, TextureFormat.ARGB32, false);
		sceneShot.ReadPixels( new Rect(0, 0, currentRenderTexture.width, currentRenderTexture.height), 0, 0 );
		
		
		// Clears the camera target and the active texture before the temporary texture is
		// released.
		coCamera.targetTexture = null;
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(currentRenderTexture);		
		
		return (sceneShot);

	}
	
	public static void SaveTextureToPhotoAlbum(string strFileName, Texture2D coTexture2D, string strAlbumName)
	{
		try
        {
			// pobieranie obrazka ze sceny
			byte[] sceneCapture = coTexture2D.EncodeToPNG();
			                         
			// ZAPIS DO KATALOGU APLIKACJI NA iPHONE'ie
			// uzyskanie drogi do katalogu aplikacji na iPhone
			string strImagePath = GetMasterPath()  + strFileName;
			
			// zapis do katalgou aplikacji
			FileStream file = new FileStream(strImagePath, FileMode.Create, FileAccess.Write);
			// The PNG goes to a file first because the album call takes a path; the file is
			// deleted afterwards.
			file.Write(sceneCapture, 0, sceneCapture.Length);
			file.Close();

			// zapis do galerii zdjec
			EtceteraWrapper.saveImageToPhotoAlbum(strImagePath, strFileName, strAlbumName);

			// usuniecie obrazka z katalogu aplikacji
			File.Delete( strImagePath );

			// pokazanie dialogu informujacego o zapisaniu 
			EtceteraWrapper.showAlertWithTitleMessageAndButtons("Success!", "Image added to phone's gallery.", new string[] { "OK" });
	   }
		catch( Exception e )
		{
			// A failure in encoding, writing or the album call is logged and shown as an error
			// alert.
			Debug.LogError( e );
			
			// pokazanie dialogu informujacego o niezapisaniu 
			EtceteraWrapper.showAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[] { "OK" });
		}
	}	
	
}
