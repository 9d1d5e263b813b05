/*
 * Slides the arrow head out to 1.9 times its authored local offset while the line end follows it
 * and fades in with length; KillMe fades the line out and destroys the arrow.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour 
{
	public GameObject ArrowHead;
	
	public LineRenderer Line;
	
	Vector3 Target;
	
	float fade = 1.0f;
	
	float fade_dir = 0;
	
	float target_timer = 0;
	
	// Use this for initialization
	void Start() 
	{
		Target = ArrowHead.transform.localPosition;
		ArrowHead.transform.localPosition = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update()
	{
		ArrowHead.transform.localPosition = Vector3.Lerp( Vector3.zero, Target * 1.9f, target_timer );
		
		// Advances per frame, so the slide always takes 20 frames.
		target_timer += 0.05f;
		
		Line.SetPosition( 1, ArrowHead.transform.localPosition );
		
		float alpha = ArrowHead.transform.localPosition.magnitude;
		
		// End alpha grows with the head's distance, e.g. 12.5 units gives 0.5, and it is full at
		// 25.
		alpha = Mathf.Clamp( alpha, 0, 25 ) / 25;
		
		Color start_color = Color.white;
		Color end_color = Color.white;
		
		start_color.a = 0 * fade;
		end_color.a = alpha * fade;
		
		Line.SetColors( start_color, end_color );
		
		fade += fade_dir;
		
		fade = Mathf.Clamp01( fade );
	}
	
	public void KillMe() 
	{
		fade_dir = -0.05f;
		
		Destroy( gameObject, 1 * Time.timeScale );
	}
}
