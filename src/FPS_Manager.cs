/*
 * Samples real frame time into a 60-slot ring buffer with a running sum and, on each full pass,
 * sets the target frame rate to 60 or 30.
 */
using UnityEngine;

public class FPS_Manager : MonoBehaviour 
{
	float lastFrameTime = 0;
	float currFps;
	float maxFps;
	float minFps = 1000000f;
	int FPS_Limit = 60;
	
	float[] FPSs;
	int FPSIDX;
	float sum;
	float FPS_avg;
	
	bool active = true;
	
	void Start() 
	{
		Application.targetFrameRate = FPS_Limit;
		
		FPSs = new float[60];
		for ( int a = 0; a < 60; a++ )
			FPSs[ a ] = 0;
		sum = 0;
	}
	
	void Update() 
	{
		if ( !active )
			return;
		
		currFps = 1f / ( Time.realtimeSinceStartup - lastFrameTime );
		lastFrameTime = Time.realtimeSinceStartup;
		
		sum -= FPSs[ FPSIDX ];
		FPSs[ FPSIDX ] = currFps;
		sum += currFps;
		
		FPS_avg = sum / FPSs.Length;
		
		FPSIDX = ( FPSIDX + 1 ) % FPSs.Length;
		
		// Runs once per 60 frames, when every slot holds a real sample; e.g. an average of 50
		// keeps 60 fps, while 40 drops to 30.
		if ( FPSIDX == 0 )
		{
			// 45 fps z 60
			if ( FPS_avg >= 45 )
				Application.targetFrameRate = FPS_Limit;
			else
				Application.targetFrameRate = 30;
			
			active = true;
		}
	}	
}
