/*
 * Obscures saved settings by XOR-ing both the key name and the value text against m_strKey, then
 * storing the result as a plain string entry through PlayerPrefsWrapper. Ints and floats are
 * turned into text before encryption and parsed back after decryption, and a parse failure falls
 * back to the caller's default. The two migration methods move one entry between the plain typed
 * PlayerPrefs form and this encrypted string form, using the delegate tables indexed by KeyType.
 * Encrypt and Decrypt share the static m_nCurrKeyIndex, which each call resets to 0 before walking
 * its string.
 */
using System;

using UnityEngine;

namespace TemplateValsanix
{
	public static class SecurePrefs
	{
		public static string m_strKey = "YOUR_PREFS_KEY";
		private static int m_nCurrKeyIndex = 0;
		public enum KeyType
		{
			Float,
			Int,
			String
		}

		private delegate object GetKeyDelegate( string name, string defaultValue);
		private delegate object SetKeyDelegate( string name, string value );
		
		/// <summary>
		/// Indexed by (int)KeyType, so the entries must stay in Float, Int, String order; an empty
		/// default reads a number as 0.
		/// </summary>
		private static GetKeyDelegate[] s_GetPrefs = new GetKeyDelegate[3] 
		{
			(string name , string defaultValue ) => 
				{
					return defaultValue != string.Empty? PlayerPrefs.GetFloat(name, float.Parse(defaultValue)): PlayerPrefs.GetFloat(name,0); 
				},
			(string name , string defaultValue ) => 
				{
					return defaultValue != string.Empty? PlayerPrefs.GetInt(name, int.Parse(defaultValue)): PlayerPrefs.GetInt(name,0); 
				},
			(string name , string defaultValue ) => 
				{
					return PlayerPrefs.GetString(name, defaultValue); 
				}
		};
		
		/// <summary>
		/// Parses the text into the slot's type, writes it as a typed PlayerPrefs entry and returns
		/// the parsed value; text that doesn't parse throws out of Invoke.
		/// </summary>
		private static SetKeyDelegate[] s_SetPrefs = new SetKeyDelegate[3] 
		{
			(string name , string value ) => 
			{
				float floatValue = float.Parse(value);
				
				PlayerPrefs.SetFloat(name, float.Parse(value) ); 
				return floatValue;
			},
			(string name , string value ) => 
			{
				int intValue = int.Parse(value);		
				PlayerPrefs.SetInt(name, intValue ); 
				return intValue;
			},
			(string name , string value ) => 
			{
				PlayerPrefs.SetString(name, value ); 
				return value;
			}
		};
		
		
		public static bool HasKey(string name)
		{
			return PlayerPrefsWrapper.HasKey( Encrypt(name ) );
		}
		
		public static bool HasKey(string name, bool allowUncrypted )
		{
			string nameEncrypted = Encrypt(name);
			
			if( PlayerPrefsWrapper.HasKey( nameEncrypted ) )
			{
				return true;
			}
			
			if(allowUncrypted )
			{
				if( PlayerPrefsWrapper.HasKey( name ) )
				{
					return true;
				}
			}
			
			return false;
			
		}
		
		/// <summary>
		/// Removes the encrypted entry and, because allowUncrypted is true, also a plain entry
		/// under the same name.
		/// </summary>
		public static void DeleteKey(string name)
		{
			DeleteKey(name, true );
		}
		
		public static void DeleteKey(string name, bool allowUncrypted)
		{
			string nameEncrypted = Encrypt(name);
			
			if( PlayerPrefsWrapper.HasKey( nameEncrypted ) )
			{
				PlayerPrefsWrapper.DeleteKey( nameEncrypted );
			}
			if(allowUncrypted)
			{
				if( PlayerPrefsWrapper.HasKey( name ) )
				{
					PlayerPrefsWrapper.DeleteKey( name );
				}
			}
			
		}
		public static void SetInt(string name, int value)
		{
			//encriptado de valores int
			SetString( name, value.ToString(),KeyType.Int );
		}
		
		public static int GetInt(string name, int defaultValue)
		{
			//encriptado
			try
			{
				return int.Parse( GetString( name, defaultValue.ToString(), KeyType.Int ) );
			}
			catch(Exception exep)
			{
				Debug.LogError("PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + exep.Message );
				return defaultValue;
			}
		}
		
		public static void SetFloat(string name, float value)
		{
			SetString( name, value.ToString() , KeyType.Float );
		}
		
		public static float GetFloat(string name, float defaultValue)
		{
			try
			{
				return float.Parse( GetString( name, defaultValue.ToString() , KeyType.Float) );
			}
			catch(Exception exep)
			{
				Debug.LogError("PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + exep.Message );
				return defaultValue;
			}
		}
		
		public static void SetString(string name, string value)
		{	
			SetString( name, value , KeyType.String );
		}
		
		public static string GetString(string name, string defaultValue)
		{
			return GetString( name ,defaultValue , KeyType.String );
		}
		
		/// <summary>
		/// Copies the decrypted value into a plain typed entry, then deletes only the encrypted one
		/// (allowUncrypted false) so the new plain entry survives; returns the typed value, or null
		/// when no encrypted key exists.
		/// </summary>
		public static object FromEncryptedToUnencrypted( string name, KeyType type)
		{
			if( HasKey( name ) )
			{
				string value = GetString( name, string.Empty, type );
				
				object objValue =  s_SetPrefs[(int) type].Invoke( name, value );
				
				DeleteKey( name, false );
				
				return objValue;
			}
			
			return null;
		}
		
		/// <summary>
		/// Reads the plain value before deleting its key, then re-saves it through the encrypted
		/// path as its ToString text; returns null if no plain key exists.
		/// </summary>
		public static object FromUnencrypredToEncrypted( string name, KeyType type)
		{
			if( PlayerPrefsWrapper.HasKey( name ) )
			{
				
				object objValue = s_GetPrefs[(int) type].Invoke( name, string.Empty );
				
				PlayerPrefsWrapper.DeleteKey( name );

				SetString( name, objValue.ToString(), type );
				
				return objValue;

			}
			
			return null;
			
		}
		
		private static void SetString(string name, string value, KeyType type )
		{
			string nameEncrypted = Encrypt(name);
			string valueEncrypted = Encrypt (value); 
			
			PlayerPrefsWrapper.SetString( nameEncrypted, valueEncrypted );
			
		}
		
		/// <summary>
		/// Only the encrypted key is consulted; if it is absent the caller's default text is
		/// returned unchanged, and a plain entry under the same name is ignored.
		/// </summary>
		private static string GetString(string name, string defaultValue, KeyType type )
		{
			string nameEncrypted = Encrypt(name);

			if(PlayerPrefsWrapper.HasKey( nameEncrypted ) )
			{	
				string valueEncrypted = PlayerPrefsWrapper.GetString( nameEncrypted, string.Empty );
				return Decrypt( valueEncrypted );
			}
			else
			{
				return defaultValue;

			}
			
		}
		
		/// <summary>
		/// Character i is XOR-ed with key character i mod m_strKey.Length; for example, with a
		/// 3-character key the fourth character reuses the first key character. A zero result is
		/// written as 243 so the output holds no zero character, and an empty input returns empty.
		/// </summary>
		public static string Encrypt(string strDecrypted)
		{
			string strEncrypted = string.Empty;
			
			if( strDecrypted != string.Empty )
			{
				m_nCurrKeyIndex = 0;
				
				for(int i=0; i<strDecrypted.Length; i++ )
				{
					int value = strDecrypted[i] ^ m_strKey[m_nCurrKeyIndex];
					
					if( value == 0)
					{
						value = 243;	
					}
					
					strEncrypted += (char)value;
					
					m_nCurrKeyIndex++;
					
					if(m_nCurrKeyIndex>= m_strKey.Length)
					{
						m_nCurrKeyIndex = 0;
					}
					
				}
				
			}
			
			return strEncrypted;
		}

		public static string Decrypt(string strEncrypted)
		{
			string strDecrypted = string.Empty;
			
			if( strEncrypted!= string.Empty )
			{
				m_nCurrKeyIndex = 0;
				
				for(int i=0; i<strEncrypted.Length; i++ )
				{
					int intDecrypted = strEncrypted[i];
					
					// Undoes the 243 substitution made by Encrypt before XOR-ing with the same key
					// position, so decryption walks the key in step with encryption.
					if(intDecrypted == 243)
					{
						intDecrypted =0;	
					}
					
					strDecrypted += (char)( intDecrypted ^ m_strKey[m_nCurrKeyIndex] );
					
					m_nCurrKeyIndex++;
					
					if(m_nCurrKeyIndex>= m_strKey.Length)
					{
						m_nCurrKeyIndex = 0;
					}
				}

			}
			
			return strDecrypted;
			
		}
		
	}
}// fin de parte del namespace
