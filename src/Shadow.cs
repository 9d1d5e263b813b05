/*
 * Fakes a cast shadow: each LateUpdate, a spawned copy of the shadow prefab is placed where a ray
 * from the object along the configured light direction meets a plane, then turned to follow the
 * object's up axis. The copy is hidden while the component is disabled and destroyed with it.
 */
using UnityEngine;

[ AddComponentMenu( "X/Shadow" ) ]

public class Shadow : MonoBehaviour 
{
	public GameObject shadow;
	
	[ HideInInspector ]
	public GameObject shad;
	
	Vector3 shadow_orginal;
	
    Color[ ] vertex_colors;
	
	Plane ThePlane;
	Vector3 light_dir;
	
	// Use this for initialization
	void Start () 
	{
		if ( ShadowConfig.instance )
		{
			// The plane faces -z and sits 0.1 toward -z from ShadowPlane.
			ThePlane = new Plane( Vector3.back, ShadowConfig.instance.ShadowPlane.position - Vector3.forward * 0.1f );
			light_dir = ShadowConfig.instance.LightDir;
			light_dir.Normalize();
		}
		
		shad = ( GameObject )Instantiate( shadow );
		
		shadow_orginal = shad.transform.localScale;
		
		Recalc();
	}
	
	void LateUpdate() 
	{
		Recalc();
	}
	
	void Recalc() 
	{
		if ( shad )
		{
			Ray r = new Ray( transform.position, light_dir );
			float enter = 0.0f;

			ThePlane.Raycast( r, out enter );

			shad.transform.position = transform.position + r.direction * enter - Vector3.forward * 0.2f;
			
			// Now calculate center - based on the up vector (we need to know the position of the object now)
			Vector3 start_pos = transform.position;
			Vector3 end_pos = transform.position + transform.up * 1f;
			
			// Przeskaluj tak samo jak oryginal
			shad.transform.localScale = Vector3.Lerp( shadow_orginal, shadow_orginal * 1.3f, 1f );
			
			start_pos.z = 0;
			end_pos.z = 0;
			
			// Dlugosc miedzy dwa punkty - kierunek
			Vector3 vec = ( end_pos - start_pos ).normalized;
		
			// Oblicz kat miedzy dwa punkty!
			float Angle = Mathf.Atan2( vec.y, vec.x ) * Mathf.Rad2Deg - 90f;
		
			// Ustaw rotation
			shad.transform.localRotation = Quaternion.AngleAxis( Angle, Vector3.forward );
		}
	}
	
	void OnEnable()
	{
		if ( shad )
			shad.SetActive( true );
	}
	
	void OnDisable()
	{
		if ( shad )
			shad.SetActive( false );
	}
	
	void OnDestroy()
	{
		Destroy( shad );
	}
}
