/*
 * The title picture of the boot screen: shows splashTexture on its GUITexture and stays across
 * the level loads, so that the menu can fade it out and then unload the texture.
 */
using UnityEngine;

public class TitleTexture : MonoBehaviour
{
	public static TitleTexture instance;

	public Texture2D splashTexture;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad( gameObject );

		guiTexture.texture = splashTexture;
	}

	void OnDestroy()
	{
		if ( instance == this )
			instance = null;
	}
}
