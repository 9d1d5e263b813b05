/*
 * Moves this object once at start so that an edge of a renderer's bounds lines up with a screen
 * edge of the GUI camera, then adds Offset. The bounds come from Pivot's renderer when Pivot is
 * set, otherwise from this object's own renderer.
 */
using UnityEngine;

public class IconGlue : MonoBehaviour {
	
	public Camera 				GUICamera;
	public Vector3 				Offset 					= Vector3.zero;
	public eLepyVertical 		Vertical;
	public eLepyHorizontal 		Horizontal;
	public GameObject 			Pivot;
	
	private Renderer _renderer;
	
	void Start()
	{
		if (Pivot == null)
		{
			_renderer = renderer;
		}
		else
			_renderer = Pivot.renderer;
		
		UpdateLepy();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Each matching case projects a bounds corner to the screen and converts the matching screen
	/// edge back to world space at the same depth. It then shifts the position by the gap along one
	/// axis: Gora and Prawo use bounds.max with the top and right edges, while Dol and Lewo use
	/// bounds.min with the bottom and left edges. Offset is added once for each matching case, so a
	/// vertical and a horizontal match add it twice.
	/// </summary>
	void UpdateLepy()
	{
		// Vertical
		if(Vertical == eLepyVertical.Gora)
		{
			Vector3 pos						= GUICamera.WorldToScreenPoint(_renderer.bounds.max);
			
			Vector3 edgepos					= GUICamera.ScreenToWorldPoint(new Vector3(pos.y, Screen.height, pos.z));
			
			Vector3 oldpos					= transform.position;
			oldpos.y						+= (edgepos.y - _renderer.bounds.max.y);
			
			oldpos							+= Offset;
			transform.position 				= oldpos;
		}
		if(Vertical == eLepyVertical.Dol)
		{
			Vector3 pos						= GUICamera.WorldToScreenPoint(_renderer.bounds.min);
			
			Vector3 edgepos					= GUICamera.ScreenToWorldPoint(new Vector3(pos.y, 0, pos.z));
			
			Vector3 oldpos					= transform.position;
			oldpos.y						+= (edgepos.y - _renderer.bounds.min.y);
			
			oldpos							+= Offset;
			transform.position 				= oldpos;
		}
		if(Horizontal == eLepyHorizontal.Prawo)
		{
			Vector3 pos						= GUICamera.WorldToScreenPoint(_renderer.bounds.max);
			
			Vector3 edgepos					= GUICamera.ScreenToWorldPoint(new Vector3(Screen.width, pos.y, pos.z));
			
			Vector3 oldpos					= transform.position;
			oldpos.x						+= (edgepos.x - _renderer.bounds.max.x);
			
			oldpos							+= Offset;
			transform.position 				= oldpos;
		}
		if(Horizontal == eLepyHorizontal.Lewo)
		{
			Vector3 pos						= GUICamera.WorldToScreenPoint(_renderer.bounds.min);
			
			Vector3 edgepos					= GUICamera.ScreenToWorldPoint(new Vector3(0, pos.y, pos.z));
			
			Vector3 oldpos					= transform.position;
			oldpos.x						+= (edgepos.x - _renderer.bounds.min.x);
			
			oldpos							+= Offset;
			transform.position 				= oldpos;
		}
	}
}
