/*
 * Holds a text note and a severity type edited in the inspector, with no behaviour.
 */
using UnityEngine;

public class ZALNORIA_Note : MonoBehaviour {
	
	/*
	===============================
	Inspector fields
	===============================
	*/	
	
	public string 					_Text;
	public ZALNORIA_Enums.ENoteType    	_Type = ZALNORIA_Enums.ENoteType.NONE;
}
