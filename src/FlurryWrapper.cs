using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////
public class FlurryWrapper
{
	public static void adsClearKeywords()
	{
	}

	public static void startSession( string strKeyiOS, string strKeyAndroid )
	{
	#if UNITY_IOS
		FlurryAnalytics.startSession(strKeyiOS );
	#endif
	
	#if UNITY_ANDROID
	FlurryAnalyticsAndroid.startSessionWithApiKey(strKeyAndroid);
	#endif
	}
	
	public static void logEvent( string eventName, bool isTimed)
	{
	#if UNITY_IOS
		FlurryAnalytics.logEvent( eventName, isTimed );
	#endif
	
	#if UNITY_ANDROID
	FlurryAnalyticsAndroid.logEvent( eventName, isTimed);
	#endif
	}
	
	public static void endTimedEvent( string eventName )
	{
	#if UNITY_IOS
		FlurryAnalytics.endTimedEvent( eventName );
	#endif
	
	#if UNITY_ANDROID
		FlurryAnalyticsAndroid.endTimedEvent( eventName );
	#endif
	}
	
	public static void endTimedEvent( string eventName, Dictionary<string,string> parameters )
	{
	#if UNITY_IOS
		FlurryAnalytics.endTimedEvent( eventName, parameters );
	#endif
	
	#if UNITY_ANDROID
		FlurryAnalyticsAndroid.endTimedEvent( eventName, parameters );
	#endif
	}
}


/*wrapper de FLURRY (de momento es el servicio de analytics, pero se peude usar para leads y otros servicios de Flurry)
*/
