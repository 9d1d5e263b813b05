/*
 * At start, moves this object so one edge of its collider sits on the chosen screen edge of
 * GUICamera, vertically, horizontally or both, and then adds Offset. For each edge it projects a
 * collider bound to screen space, builds a screen point on that edge at the same depth, converts
 * the point back to world space and shifts the position by the difference.
 */
using UnityEngine;

public class IconGlueCollider : MonoBehaviour 
{
	public Camera GUICamera;
	public eLepyVertical2 Vertical;
	public eLepyHorizontal2 Horizontal;
	public Vector3 Offset = Vector3.zero;
	
	void Start () 
	{
		UpdateLepy();
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	/// <summary>
	/// Runs only once, from Start, so later screen resizes do not move the object. Offset is added
	/// once per applied axis, so it is added twice when both a vertical and a horizontal edge are
	/// set.
	/// </summary>
	void UpdateLepy()
	{
		//gora
		if (Vertical == eLepyVertical2.Gora)
		{
			Vector3 pos = GUICamera.WorldToScreenPoint(collider.bounds.max);
			Vector3 edge_pos = GUICamera.ScreenToWorldPoint( new Vector3(pos.y, Screen.height, pos.z));
			Vector3 new_pos  = transform.position;
			new_pos.y += edge_pos.y - collider.bounds.max.y; 
			new_pos += Offset;
			transform.position = new_pos;
		}
		//dol
		if (Vertical == eLepyVertical2.Dol)
		{
			Vector3 pos = GUICamera.WorldToScreenPoint(collider.bounds.min);
			Vector3 edge_pos = GUICamera.ScreenToWorldPoint( new Vector3(pos.y, 0, pos.z));
			Vector3 new_pos  = transform.position;
			new_pos.y += edge_pos.y - collider.bounds.min.y; 
			new_pos += Offset;
			transform.position = new_pos;
		}
		
		//prawo
		if (Horizontal == eLepyHorizontal2.Prawo)
		{
			Vector3 pos = GUICamera.WorldToScreenPoint(collider.bounds.max);
			Vector3 edge_pos = GUICamera.ScreenToWorldPoint( new Vector3(Screen.width, pos.y, pos.z));
			Vector3 new_pos  = transform.position;
			new_pos.x += edge_pos.x - collider.bounds.max.x; 
			new_pos += Offset;
			transform.position = new_pos;
		}
		//lewo
		if (Horizontal == eLepyHorizontal2.Lewo)
		{
			Vector3 pos = GUICamera.WorldToScreenPoint(collider.bounds.min);
			Vector3 edge_pos = GUICamera.ScreenToWorldPoint( new Vector3(0, pos.y, pos.z));
			Vector3 new_pos  = transform.position;
			new_pos.x += edge_pos.x - collider.bounds.min.x; 
			new_pos += Offset;
			transform.position = new_pos;
		}		
	}
}
