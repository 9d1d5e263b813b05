/*
 * Shows one of its icons on its renderer: setting IconID puts Icons[IconID] (clamped to the
 * array) on the material, e.g. the balls left or the level marks of the classic mode.
 */
using UnityEngine;

public class GUIIconSwitcher : MonoBehaviour
{
	public Texture2D[] Icons;

	private int m_nIconID = -1;

	public int IconID
	{
		get { return m_nIconID; }
		set
		{
			m_nIconID = value;

			if ( Icons != null && Icons.Length > 0 )
				renderer.material.mainTexture = Icons[ Mathf.Clamp( value, 0, Icons.Length - 1 ) ];
		}
	}
}
