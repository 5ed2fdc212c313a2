/*
 * Holds one overlord command card's settings: command count, threat types, order, and whether it
 * interrupts a hero's turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class IOCard : MonoBehaviour
{
    public int numberOfCommands;
    public ThreatType[] threats;
    public OrderType orderType;
    public bool interruptHeroTurn;

    Text numberText;
    Text threatText;
    Text orderText;
    Text interruptText;
    

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
