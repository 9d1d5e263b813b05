/*
 * Plain data holder for a position, a velocity, a distance and a transform matrix, all starting at
 * zero.
 */
using UnityEngine;

/*
===============================
RNS Data Object
===============================
*/

public class ZALNORIA_RNSData {
	
	public Vector3 									position 				= new Vector3();
	public Vector3 									velocity 				= new Vector3();
	public float 									distance 				= 0.0f;
	public Matrix4x4 								matrix	 				= new Matrix4x4();
}
