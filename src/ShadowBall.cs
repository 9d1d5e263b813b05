/*
 * Places a ball's shadow on the wall at z WallDistance, following the ball's x and y, and shifts
 * it right and enlarges it as the ball gets farther from the wall.
 */
using UnityEngine;

public class ShadowBall : MonoBehaviour 
{
	public GameObject shadow;
	
	public GameObject shad;
	
	Vector3 shadow_orginal;
	
	public float WallDistance = 6.9f;
	
	public bool DestroyShadow = true;
	
	public float MaxShadowDistance = 40f;
	
	// Use this for initialization
	void Awake () 
	{
		shad = ( GameObject )Instantiate( shadow );
		
		shadow_orginal = shad.transform.localScale;
		
		shad.renderer.enabled = false;
	}
	
	void Update() 
	{
		if ( shad )
		{
			Vector3 bp = transform.position;
			
			if ( DestroyShadow )
			if ( bp.y < -9 || bp.z > 6.7f )
				Destroy( shad );
			
			// Skaluj troche
			float val = Mathf.Clamp( WallDistance - bp.z, 0, 30 ) / 30f;
			
			// Pokaz/usun cien?
			if ( WallDistance - bp.z > MaxShadowDistance )
				shad.renderer.enabled = false;
			else
				shad.renderer.enabled = true;
			
			// Move shadow slightly to this direction
			bp.x += val * 3;
			
			bp.z = WallDistance;
			
			shad.transform.position = bp;
			
			// Skaluj - jak najwieksza skala: tempo 30
			shad.transform.localScale = Vector3.Lerp( shadow_orginal, shadow_orginal * 1.3f, val );
		}
	}
}
