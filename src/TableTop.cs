using UnityEngine;

/// <summary>
/// Holds no behaviour; it only gives the table-top object a component type.
/// </summary>
public class TableTop : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
		
	}
	
	// Update is called once per frame
	void Update () 
    {
        
	}
}
