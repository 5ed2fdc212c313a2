/*
 * Shows and hides a panel by activating or deactivating its GameObject, with no fade, and holds
 * references to the game controller and info displays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class InfoPanel : MonoBehaviour
{
   
    public GameControl gc;
    public ModelInfo selectedModelInfo;
    public ModelInfo defendingModelInfo;
    public DefeatedInfo defeatedInfo;
    
    void Start()
    {
        
    }
    public void HideMenu()
    {
        gameObject.SetActive(false);
    }
    public void ShowMenu()
    {
        gameObject.SetActive(true);
    }
    void Update()
    {
        
    }

}
