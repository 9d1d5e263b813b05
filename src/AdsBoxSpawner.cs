/*
 * Three seconds after start, spawns one random prefab from Adsy and 0.2 s later places it at this
 * object's position with a slight tilt.
 */
using UnityEngine;

public class AdsBoxSpawner : MonoBehaviour 
{	
	public GameObject[] Adsy;
	public GameObject[] Adsy_android;
	private GameObject[] AdsList;
	private GameObject ads;
	
	void Awake()
	{
		AdsList = Adsy;
	}
	
	void Start()
	{
		Invoke("Spawn", 3);
	}
	
	
	void Spawn()
	{
		ads = (GameObject)Instantiate(AdsList[Random.Range(0, AdsList.Length)]);
		
		Invoke("MoveToStart", 0.2f);
	}

	
	void MoveToStart()
	{
		
		// Przemieszcza reklamki na poczatkowa pozycje (ala spawnpoint)
		float angle = Random.Range(0.8f,2)* Mathf.Sign(Random.value - 0.5f);
		
		ads.transform.position = transform.position;
		ads.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		// centerOfMass is in local space, so this puts it 3.85 units below the pivot.
		ads.GetComponent<Rigidbody>().centerOfMass = -Vector3.up*3.85f;
	}
}
