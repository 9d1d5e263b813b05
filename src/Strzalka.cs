/*
 * Draws a two-point line from where a drag starts to the pointer, fading in with drag length and
 * fading out after Release. UpdateStartPos begins a drag, UpdateEndPos follows the pointer, and
 * Release starts a timer that Update counts down.
 */
using UnityEngine;

public class Strzalka : MonoBehaviour {
	
	public LineRenderer linia;
	Vector3 start;
	Vector3 end;
	float blend;
	
	Color c_start;
	Color c_end;
	public Camera GUICamera;
	
	float release_timer = 0;
	
	// Use this for initialization
	void Start () {
		c_start = Color.white;
		c_start.a = 0;
		c_end = Color.white;
	}
	
	public void UpdateStartPos()
	{
		Vector3 mi = GUICamera.ScreenToWorldPoint(Input.mousePosition);
		mi.y = -4;
		mi.z = 4;
		
		linia.SetPosition(0, mi-transform.position);
		linia.SetPosition(1, mi-transform.position);
		start = mi-transform.position;
		blend = 0;
		c_end.a = blend;
		linia.SetColors(c_start, c_end); 
		linia.enabled = true;
		// Setting -1 stops any fade still running from an earlier release.
		release_timer = -1;
	}
	
	public void UpdateEndPos()
	{
		Vector3 mi = GUICamera.ScreenToWorldPoint(Input.mousePosition);
		mi.z = 4;
		
		linia.SetPosition(1, mi-transform.position);
		end = mi-transform.position;
		
		// The line stays hidden up to length 2.4 and is opaque from 5.4; at length 3.9 the alpha
		// is 1.3 - 0.8 = 0.5.
		blend = Mathf.Clamp01(Vector3.Distance(start,end) / 3.0f - 0.8f);
		
		c_end.a = blend;
		linia.SetColors(c_start, c_end); 
	}
	
	public void Release()
	{
		release_timer = 1.5f;
	}
	
	// Update is called once per frame
	void Update () {
		if(release_timer >0)
		{
			// Dividing by timeScale keeps the fade near real-time speed while the game is slowed;
			// while it is paused (scale 0) the fade waits.
			if(Time.timeScale > 0)
				release_timer -= Time.deltaTime / Time.timeScale;
			if(release_timer < 0.7)
			{
				blend = release_timer;
				c_end.a = blend;
				linia.SetColors(c_start, c_end); 
			}
			if(release_timer<0)
				linia.enabled = false;
		}
	}
}
