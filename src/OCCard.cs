using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card data holder; its UI references are declared but not yet set up here.
/// </summary>
public class OCCard : MonoBehaviour
{
    public OCCardType oCCardType;
    public int amount;
    public string title;
    public string description;
    public Sprite sprite;
    //Internal

    Text titleText;
    Image cardImage;
    Text descriptionText;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
