/*
 * Scales an object in and out using the pop and push curves held by CommonStatus.instance. Show,
 * Hide and Push only set flags and timers, which Update then advances each frame.
 */
using UnityEngine;

public class ButtonPop : MonoBehaviour {

	public bool BeginHidden = true;
	Vector3 org_scale;
	float pop_timer;
	float pop_dir;
	float push_timer;
	bool pop;
	bool push;
	
	float delta_time;
	bool visible;
	
	void Start () {
		org_scale = transform.localScale;
		if (BeginHidden) 
		{
			transform.localScale = Vector3.zero;
			if (renderer != null) renderer.enabled = false;
			visible = false;
		}
		else visible = true;
			
		// A fixed step of 1/45 per Update that is not scaled by frame time, so a pop or push lasts
		// about 45 frames.
		delta_time = 0.022222222222222222222222222222225f;
	}
	
	void Update () 
	{
		if (pop)
		{
			transform.localScale = org_scale * CommonStatus.instance.PopAnim.Evaluate(pop_timer);
			
			pop_timer += pop_dir * delta_time;
			
			if (pop_dir > 0)
			{
				if (pop_timer > 1) 
				{
					pop = false;
					transform.localScale = org_scale;
				}
			} 
			else if (pop_timer < 0)
			{
				// Hiding runs the pop curve backwards from 1 to 0 and disables the renderer only
				// when it ends, so the shrink stays visible.
				pop = false;
				transform.localScale = Vector3.zero;
				renderer.enabled = false;
			}
		}
		
		if (push)
		{
			transform.localScale = org_scale * CommonStatus.instance.PushAnim.Evaluate(push_timer);
			
			push_timer += delta_time;
			
			if (push_timer > 1) 
			{
				push = false;
				transform.localScale = org_scale;
			}
		}		
	}
	
	void Show()
	{
		if (!visible)
		{
			visible = true;
			renderer.enabled = true;
			
			pop = true;
			
			pop_timer = 0;
			pop_dir = 1;
		}
	}
	
	
	void Hide()
	{
		if (visible)
		{	
			pop = true;
			
			pop_timer = 1;
			pop_dir = -1;
			
			visible = false;
		}
	}
	

	/// <summary>
	/// Ignored while hidden. Each call restarts the push curve from 0, even if a push is already
	/// running.
	/// </summary>
	void Push()
	{	
		if (visible)
		{		
			push = true;
			
			push_timer = 0;
		}
	}
}
