/*
 * Base of the game's services (Game Center and Etcetera wrappers, dialog manager, localization):
 * the first instance to wake becomes the singleton; reading singleton when none is alive finds one
 * in the scene or makes one on a new object named after the type, so a service starts when first
 * used. The services keep themselves across levels (DontDestroyOnLoad) where they need to.
 */
using UnityEngine;

public class TSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_Singleton;

	public static T singleton
	{
		get
		{
			// A destroyed singleton compares equal to null, so it is replaced on the next use.
			if ( (Object)s_Singleton == null )
			{
				s_Singleton = (T)FindObjectOfType( typeof( T ) );

				if ( (Object)s_Singleton == null )
					s_Singleton = new GameObject( typeof( T ).Name ).AddComponent< T >();
			}

			return s_Singleton;
		}
	}

	protected virtual void Awake()
	{
		if ( (Object)s_Singleton == null )
			s_Singleton = this as T;
	}

	protected virtual void OnDestroy()
	{
		// The reference is kept while the derived OnDestroy runs, so its own "this == singleton"
		// check still holds before and after this call; once the object is gone it reads as null
		// and the getter above clears it.
	}
}
