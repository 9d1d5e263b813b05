using System;
using System.Collections;
using UnityEngine;

//wrapper para el plugin de Etcetera 

public class EtceteraWrapper: TSingleton<EtceteraWrapper> // wrapps TSingleton<T>
{
	const string m_strUrbanAirshipAppKey	 = "YOUR_URBAN_AIRSHIP_APP_KEY";
	const string m_strUrbanAirshipSecretKey	 = "YOUR_URBAN_AIRSHIP_SECRET_KEY";
	
	public static event Action< IDictionary > EventRemoteNotifcationReceived;
	public static event Action< IDictionary > EventRemoteNotifcationReceivedAtLaunch;

	protected override void Awake()
	{
		base.Awake();
		
		if ( this == EtceteraWrapper.singleton )
		{
			
			EtceteraManager.remoteNotificationReceivedAtLaunchEvent += EvRemoteNotificationReceivedAtLaunch;// ok
			EtceteraManager.remoteNotificationReceivedEvent += EvRemoteNotificationReceived;				// ok
			EtceteraManager.urbanAirshipRegistrationSucceededEvent += EvRemoteRegistrationDidSucceed;		// ok
			
			DontDestroyOnLoad( gameObject );
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if ( this == EtceteraWrapper.singleton )
		{	
			
			EtceteraManager.remoteNotificationReceivedAtLaunchEvent -= EvRemoteNotificationReceivedAtLaunch;	// ok
			EtceteraManager.remoteNotificationReceivedEvent -= EvRemoteNotificationReceived;
			EtceteraManager.urbanAirshipRegistrationSucceededEvent -= EvRemoteRegistrationDidSucceed;
		}
	}

	private void EvRemoteRegistrationDidSucceed()
	{
		FlurryWrapper.logEvent("DidRegisterToUA",false);
	}
	
	public static void showAlertWithTitleMessageAndButtons(string title, string message, string[] buttons)
	{
	#if UNITY_ANDROID
		EtceteraAndroid.showAlert(title, message, buttons);
	#endif
	
	#if UNITY_IPHONE || UNITY_IOS
		EtceteraBinding.showAlertWithTitleMessageAndButtons(title, message, buttons);
	#endif
	}
	
	public static void AddAlertDelegate(Action<string> delegateFunction)
	{
		EtceteraManager.alertButtonClickedEvent += delegateFunction;
	}
	
	public static void RemoveAlertDelegate(Action<string> delegateFunction)
	{
		EtceteraManager.alertButtonClickedEvent -= delegateFunction;
	}
	
	public static void saveImageToPhotoAlbum(string strFilePath, string strFileName, string albumName)
	{
	#if UNITY_ANDROID
		EtceteraPlugin.instance.saveImageToPhotoAlbum(strFilePath, strFileName, albumName);
	#endif
	
	#if UNITY_IPHONE || UNITY_IOS
		EtceteraBinding.saveImageToPhotoAlbum(strFilePath);
	#endif
	}
	
	private void EvRemoteNotificationReceived(IDictionary vDictionary )
	{		
		IDebug.log("Enter EvRemoteNotificationReceived !!!!!!!!!!!!" );
		
		PlayerPrefs.SetInt("ShowNewsOnStart",1);
		
		if(EventRemoteNotifcationReceived != null)
		{
			EventRemoteNotifcationReceived(vDictionary);
		}
	}
	
	private void EvRemoteNotificationReceivedAtLaunch( IDictionary vDictionary )
	{
		IDebug.log("Enter EvRemoteNotificationReceivedAtLaunch !!!!!!!!!!!!!!!!");
		
		PlayerPrefs.SetInt("ShowNewsOnStart",1);
		
		if(EventRemoteNotifcationReceivedAtLaunch != null)
		{
			EventRemoteNotifcationReceivedAtLaunch(vDictionary);
		}
	}
	
	public static string GetCountryCode()
	{
		return EtceteraBinding.localeObjectForKey(true, "kCFLocaleCountryCodeKey");
	}

}
