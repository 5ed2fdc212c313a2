using UnityEngine;

/// <summary>
/// Options screen that only shows and hides itself by toggling its own GameObject.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    public GameControl gc;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ShowMenu()
    {
        gameObject.SetActive(true);
    }

    public void HideMenu()
    {
        gameObject.SetActive(false);
    }
}
