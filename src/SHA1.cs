/*
 * Turns text into a lowercase hex SHA-1 digest of its UTF-8 bytes, either as given (HashPure) or
 * with salt prepended (Hash).
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using UnityEngine;

public class SHA1
{
    private static String salt = "YOUR_HASH_SALT";
	
    public static String HashPure(String data)
    {
		return Encode (data);
    }
	
	public static String Hash(String data)
    {
		return Encode (salt+data);
    }
	
    private static String Encode(String unhashed)
    {
        byte[] bytes = new UTF8Encoding().GetBytes(unhashed);
        // hash bytes 
        byte[] hashedBytes = new SHA1Managed().ComputeHash(bytes);
        // Convert the hashed bytes to a string (base 16)
        System.Text.StringBuilder hashedString = new System.Text.StringBuilder();
        for (int i=0;  i < hashedBytes.Length; i++)
        {
            // Each byte becomes two hex digits, so the 20-byte digest yields 40 characters.
            hashedString.Append( hashedBytes[i].ToString("x2"));
        }
        return hashedString.ToString();
    }
}
