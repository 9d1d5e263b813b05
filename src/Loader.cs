/*
 * Stays alive across scene loads, flags TitleScreen for the menu, logs in to TGameCenterWrapper
 * after 0.8 s, waits 1.2 s more, loads scene 1 asynchronously, raises EventGameLaunched, and then
 * destroys itself.
 */
using System;
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour 
{
	public static Action EventGameLaunched;
	
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
		PlayerPrefs.SetInt("TitleScreen", 1);
		Time.timeScale = 1;
		
		//poczatek
		StartCoroutine(LoadMenu());
	}
	
	IEnumerator LoadMenu()
	{
		yield return new WaitForSeconds(0.8f);
		
		TGameCenterWrapper.LoginToGameCenter();
		
		yield return new WaitForSeconds(1.2f);
		
		Time.timeScale = 0f;
		
		yield return Application.LoadLevelAsync(1);
		
		yield return 0;
		yield return new WaitForEndOfFrame();

		if (EventGameLaunched != null) EventGameLaunched();
		
		yield return new WaitForSeconds(0.5f);
		
		Destroy(gameObject);
	}
}
