using UnityEngine;

// script odpowiedzialny za ściany i ograniczniki


public class ColliderBox : MonoBehaviour {


	// przy uderzeniu w ściane piłka ma odbijać się od ściany
	void OnCollisionEnter(Collision aCollision) {
        Vector3 velocity = aCollision.gameObject.rigidbody.velocity;

		velocity.x=velocity.x*-2;
		velocity.y = 0;
		velocity.z =0;
        aCollision.gameObject.rigidbody.velocity=velocity;
    } 
}
