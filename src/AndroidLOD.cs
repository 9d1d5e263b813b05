/*
 * Holds objects in DisableMe for the inspector; its Start does nothing.
 */
using UnityEngine;

public class AndroidLOD : MonoBehaviour {
	
	public GameObject[] DisableMe;
	
	
	
	void Start () {
		
	}
}
