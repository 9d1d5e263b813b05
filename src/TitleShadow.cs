/*
 * Spawns a shadow copy as a sibling and each frame pins it at height 5.02, shifting it along x by
 * up to 10 units as the object rises; 15 units above gives 5.
 */
using System;
using UnityEngine;

public class TitleShadow : MonoBehaviour
{
	public GameObject shadow;

	private GameObject shad;

	private void Awake()
	{
		this.shad = (GameObject)UnityEngine.Object.Instantiate(this.shadow);
		this.shad.transform.parent = base.transform.parent.transform;
	}

	private void Update()
	{
		Vector3 position = base.transform.position;
		float t = Mathf.Clamp(position.y - 5.02f, 0f, 30f) / 30f;
		position.y = 5.02f;
		position.x += t * 10f;
		this.shad.transform.position = position;
	}
}
