/*
 * Once at start, sets the box collider's width to 1.2 times the screen aspect ratio, e.g. 1.6 on a
 * 4:3 screen.
 */
using UnityEngine;

public class DynamicScale : MonoBehaviour 
{
    void Start()
    {
        BoxCollider box = (BoxCollider)collider;
        Vector3 size = box.size;
        size.x = (float)Screen.width / (float)Screen.height * 1.2f;
        box.size = size;
    }

	void Update () 
    {
	    
	}
}
