using UnityEngine;

public class RandomModel : MonoBehaviour
{
    public GameObject[] models;
    
    // Use this for initialization
    void Start()
    {
        // The integer Random.Range excludes its upper bound, so each variant is equally likely and
        // exactly one stays active.
        int chosenModel = Random.Range(0, models.Length);
        for (int i = 0; i < models.Length; i++)
        {
            models[i].SetActive(i == chosenModel);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
