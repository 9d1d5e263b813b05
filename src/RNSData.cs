/*
 * Plain data holder grouping a position, velocity, distance and matrix.
 */
using UnityEngine;

public class RNSData
{
	public Vector3 position;
	public Vector3 velocity;
	public float distance;
	
	public Matrix4x4 m;
}
