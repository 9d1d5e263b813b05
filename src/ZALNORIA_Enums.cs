/*
 * Groups the enums used by the ZALNORIA components: material instancing, quad anchors, ray mapping
 * and rider states, note severities, shift channels, world axes and planes, and UV channels. Two
 * enums give a member an alias value: MATERIAL equals TEXTURE, and UV0 equals UV.
 */
using UnityEngine;

/*
===============================
Enums
===============================
*/

public class ZALNORIA_Enums {
	/*
	===============================
	ZALNORIA_Material
	===============================
	*/
	public enum EMaterialInstance { INSTANCE, SHARED }
	
	/*
	===============================
	ZALNORIA_MeshQuad
	===============================
	*/
	public enum EMeshAnchor { 
		/// <summary>
		/// Names the corner or edge midpoint of the quad that ZALNORIA_MeshQuad places at the local
		/// origin; CENTER puts the middle there.
		/// </summary>
		CENTER, 
		TOP_LEFT, TOP_MIDDLE, TOP_RIGHT, 
		MIDDLE_LEFT, MIDDLE_RIGHT,
		BOTTOM_LEFT, BOTTOM_MIDDLE, BOTTOM_RIGHT
	};
			
	/*
	===============================
	ZALNORIA_Ray
	===============================
	*/
	public enum ERNSMapping { CONTINUOUS, SECTIONS }
	/// <summary>
	/// Playback states for a rider along a ray.
	/// </summary>
	public enum ERNSRiderState { PLAYING, PAUSED, STOPPED }
	
	/*
	===============================
	ZALNORIA_Note
	===============================
	*/	
	public enum ENoteType { NONE, INFO, WARNING, ERROR }
	
	/*
	===============================
	ZALNORIA_ShiftTexture ZALNORIA_ShiftRenderTexture
	===============================
	*/	
	public enum EShiftChannels { TEXTURE, UV, MATERIAL = TEXTURE }
	
	/*
	===============================
	ZALNORIA_Symmetry
	===============================
	*/	
	public enum EWorldAxes { X_PLUS, X_MINUS, Y_PLUS, Y_MINUS, Z_PLUS, Z_MINUS }
	/// <summary>
	/// Each value names the two axes that span the plane.
	/// </summary>
	public enum EWorldPlanes { XY, XZ, YZ }
	
	/*
	===============================
	ZALNORIA_UVMapping
	===============================
	*/	
	public enum EUVChannel { UV, UV2, UV0 = UV }
}
