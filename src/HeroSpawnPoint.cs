using UnityEngine;
using UnityEngine.AI;
/// <summary>
/// Marks a hero spawn location; heroSpawnPointInt tells the points apart.
/// </summary>
public class HeroSpawnPoint : MonoBehaviour 
{
    public int heroSpawnPointInt;
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
