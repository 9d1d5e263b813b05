using UnityEngine;

public class LevelSpawner : MonoBehaviour {

	public int				LevelsNo;
	public string			LevelsFolder;
	public int wKtoryGramy;
	// Use this for initialization
	void Start () {
		Object level;
		
		if(wKtoryGramy == -1)
			level = Resources.Load( LevelsFolder + "/Level" + ((GameStatusNormal.Level % LevelsNo)+1) );
		else
			level = Resources.Load( LevelsFolder + "/Level" + ((wKtoryGramy % LevelsNo)+1) );
		if( level != null )
			Instantiate(level);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
