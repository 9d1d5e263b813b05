/*
 * A zone of the practice target ("tarcza"). Each zone collider of the target prefab carries one,
 * with Zone 1 (bullseye), 2, 3, or 102 for a miss area (e.g. the board around the rings). A ball
 * touching a zone marks it; at the end of that frame the best zone touched (lowest number) is
 * reported once for the whole target through GameStatusPractice.TargetHit, every zone of the
 * target stops listening, and the target is removed when the next one appears. A ball that
 * never touches the target is handled by GameStatusPractice.DisposeBall when it is lost.
 */
using UnityEngine;

public class Tarcza : MonoBehaviour
{
	public int Zone = 1;

	bool touched = false;

	bool hit = false;

	void OnCollisionEnter( Collision collision )
	{
		if ( !hit && collision.gameObject.tag == "ball" )
			touched = true;
	}

	void LateUpdate()
	{
		if ( !touched || hit )
			return;

		hit = true;

		Transform root = transform;
		while ( root.parent != null )
			root = root.parent;

		// Rings overlap, so a ball may touch several zones in one step: the best one counts.
		int best = Zone;
		Tarcza[] zones = root.GetComponentsInChildren< Tarcza >();
		for ( int i = 0; i != zones.Length; i++ )
		{
			if ( zones[ i ].touched && zones[ i ].Zone < best )
				best = zones[ i ].Zone;

			zones[ i ].hit = true;
		}

		if ( GameStatusPractice.instance )
			GameStatusPractice.instance.TargetHit( best );

		// TargetHit spawns the next target after 0.5 * timeScale seconds; this one goes then.
		Destroy( root.gameObject, 0.5f * Time.timeScale );
	}
}
