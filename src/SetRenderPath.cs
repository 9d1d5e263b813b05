/*
 * On awake, sets this camera's rendering path, vertex-lit by default.
 */
using UnityEngine;

public class SetRenderPath : MonoBehaviour
{
	public RenderingPath mobileRenderingPath = RenderingPath.VertexLit;
	
	void Awake()
	{
		camera.renderingPath = mobileRenderingPath;	
	}
}
