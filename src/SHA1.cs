/*
 * Turns text into a lowercase hex SHA-1 digest of its UTF-8 bytes, either as given (HashPure) or
 * with sol1 prepended (Hash).
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using UnityEngine;

public class SHA1
{
    private static String sol1 = "YOUR_HASH_SALT";
	
    public static String HashPure(String data)
    {
		return Encode (data);
    }
	
	public static String Hash(String data)
    {
		return Encode (sol1+data);
    }
	
    private static String Encode(String unhashed)
    {
        System.Text.UTF8Encoding ue = new UTF8Encoding(); 
        byte[] bytes = ue.GetBytes(unhashed);
        // hash bytes 
        SHA1Managed ssha1 = new SHA1Managed();   
        byte[] hashedBytes = ssha1.ComputeHash(bytes);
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
