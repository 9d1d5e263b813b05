/*
 * Scene settings read by every Shadow when it starts: the plane the fake shadows fall on and the
 * direction of the light.
 */
using UnityEngine;

public class ShadowConfig : MonoBehaviour
{
	public static ShadowConfig instance;

	public Transform ShadowPlane;

	public Vector3 LightDir = new Vector3( 0.3f, -1f, 1f );

	void Awake()
	{
		instance = this;

		if ( ShadowPlane == null )
			ShadowPlane = transform;
	}

	void OnDestroy()
	{
		if ( instance == this )
			instance = null;
	}
}
