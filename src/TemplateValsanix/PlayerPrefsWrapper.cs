/*
 * Gives the game one static entry point for saved settings. Each method forwards to Unity's
 * PlayerPrefs or, for the Secure variants, to SecurePrefs, which encrypts the key and value and
 * then stores them back through this class's plain methods. The Cloud variants call exactly the
 * same storage as their non-cloud counterparts, so a value written with SetIntCloud reads back
 * with GetInt, and the reverse. Plain and secure entries share one PlayerPrefs store under
 * different key strings, so a value set with SetInt is not seen by GetIntSecure.
 */
using UnityEngine;

namespace TemplateValsanix
{
	public static class PlayerPrefsWrapper
	{
		public static bool HasKey( string strKey )
		{
			return PlayerPrefs.HasKey(strKey );
		}
		
		/// <summary>
		/// Checks only the encrypted form of the key, so a plain entry with the same name gives
		/// false here while HasKey gives true.
		/// </summary>
		public static bool HasKeySecure( string strKey )
		{
			return SecurePrefs.HasKey( strKey );
		}
		
		public static void DeleteKey( string strKey )
		{
			PlayerPrefs.DeleteKey( strKey );
		}

		/// <summary>
		/// SecurePrefs.DeleteKey(name) also removes a plain entry with the same name, so this can
		/// erase a value written with SetInt.
		/// </summary>
		public static void DeleteKeySecure( string strKey )
		{
			SecurePrefs.DeleteKey( strKey );
		}

		public static void DeleteKeySecureCloud( string strKey )
		{
			SecurePrefs.DeleteKey( strKey );
		}

		public static void LoadRepository(string repository_name)		
		{
			
			
		}

		public static void SaveRepository(string repository_name)
		{
			
		}

		public static void SaveRepositoryCloud(string repository_name)
		{
			
		}
		
		/// <summary>
		/// Removes the single PlayerPrefs entry whose key equals the repository name; an absent
		/// name does nothing.
		/// </summary>
		public static void DeleteRepository( string repository_name )
		{
			if( PlayerPrefs.HasKey(repository_name ) )
			{
				PlayerPrefs.DeleteKey(repository_name );
			}	
		}
		
		public static void SetInt( string strKey, int nValue )
		{
			PlayerPrefs.SetInt( strKey, nValue );
		}

		public static void SetIntCloud( string strKey, int nValue )
		{
			PlayerPrefs.SetInt( strKey, nValue );
		}

		public static void SetIntSecure( string strKey, int nValue )
		{
			SecurePrefs.SetInt( strKey, nValue );
		}

		public static void SetIntSecureCloud( string strKey, int nValue )
		{
			SecurePrefs.SetInt( strKey, nValue );
		}
		
		public static int GetInt( string strKey, int nDefaultValue = 0 )
		{
			return PlayerPrefs.GetInt( strKey, nDefaultValue );
		}

		public static int GetIntCloud( string strKey, int nDefaultValue = 0 )
		{
			return PlayerPrefs.GetInt( strKey , nDefaultValue);
		}
		
		/// <summary>
		/// The default comes back both when the encrypted key is missing and when its decrypted
		/// text fails to parse as an int.
		/// </summary>
		public static int GetIntSecure( string strKey, int nDefaultValue = 0 )
		{
			return SecurePrefs.GetInt( strKey, nDefaultValue );
		}

		public static int GetIntSecureCloud( string strKey, int nDefaultValue = 0 )
		{
			return SecurePrefs.GetInt( strKey , nDefaultValue);
		}

		public static void SetFloat( string strKey, float fValue )
		{
			PlayerPrefs.SetFloat( strKey, fValue );
		}

		public static void SetFloatCloud( string strKey, float fValue )
		{
			PlayerPrefs.SetFloat( strKey, fValue );
		}

		public static void SetFloatSecure( string strKey, float fValue )
		{
			SecurePrefs.SetFloat( strKey, fValue );
		}

		public static void SetFloatSecureCloud( string strKey, float fValue )
		{
			SecurePrefs.SetFloat( strKey, fValue );
		}


		public static float GetFloat( string strKey, float fDefaultValue = 0 )
		{
			return PlayerPrefs.GetFloat( strKey, fDefaultValue );
		}
		
		public static float GetFloatCloud( string strKey, float fDefaultValue = 0 )
		{
			return PlayerPrefs.GetFloat( strKey , fDefaultValue);
		}
		
		public static float GetFloatSecure( string strKey, float fDefaultValue = 0 )
		{
			return SecurePrefs.GetFloat( strKey, fDefaultValue );
		}

		public static float GetFloatSecureCloud( string strKey, float fDefaultValue = 0 )
		{
			return SecurePrefs.GetFloat( strKey , fDefaultValue);
		}

		public static void SetString( string strKey, string strValue )
		{
			PlayerPrefs.SetString( strKey, strValue );
		}

		public static void SetStringSecure( string strKey, string strValue )
		{
			SecurePrefs.SetString( strKey, strValue );
		}

		public static void SetStringSecureCloud( string strKey, string strValue )
		{
			SecurePrefs.SetString( strKey, strValue );
		}

		
		public static string GetString( string strKey, string strDefaultValue = "" )
		{
			return PlayerPrefs.GetString( strKey, strDefaultValue );
		}
		
		public static string GetStringCloud( string strKey, string strDefaultValue = "" )
		{
			return PlayerPrefs.GetString( strKey , strDefaultValue);
		}
		
		public static string GetStringSecure( string strKey, string strDefaultValue = "" )
		{
			return SecurePrefs.GetString( strKey, strDefaultValue );
		}

		public static string GetStringSecureCloud( string strKey, string strDefaultValue = "" )
		{
			return  SecurePrefs.GetString ( strKey, strDefaultValue);
		}
	}
}
