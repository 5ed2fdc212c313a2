/*
 * Runs one inspector-configured effect when the trigger method matching triggerActionType is
 * called: revealing rooms and opening their doors, activating objects, using an item from the
 * selected piece, removing pieces, replacing the map objective prompt, or showing a tutorial card.
 * GameControl is found in Start, and again before an action if it is still missing.
 */
using UnityEngine;
using System.Collections.Generic;



public class TriggerAction : MonoBehaviour
{
	public TriggerActionType triggerActionType = TriggerActionType.Remove;
	public actionType actionType;
	public	GameObject actionTarget;
	public GameObject[] actionTargets;
	public ItemType itemType;
	private GameControl gc;
	public string objectiveText;
	public TutorialCard tutorialCard;

	// Use this for initialization
	void Start ()
	{
		gc = FindObjectOfType<GameControl>();
	}
	
	// Update is called once per frame
	void Update ()
	{

	
	}

	/// <summary>
	/// Only runs DoAction when triggerActionType is Remove; the other kinds ignore this call, so
	/// one caller can notify every TriggerAction on an object and only the matching ones act.
	/// </summary>
	public void TriggerRemoveAction()
	{
		if (triggerActionType == TriggerActionType.Remove)
		{ 
			DoAction();
		}
	}

	public void TriggerCreateAction()
	{
		if (triggerActionType == TriggerActionType.Create)
		{
			DoAction();
		}
	}

	public void TriggerHurtAction()
	{
		if (triggerActionType == TriggerActionType.Hurt)
		{
			DoAction();
		}
	}


	void DoAction()
	{
		// Create actions fire from the piece's own Start, which may run before this Start.
		if (!gc) gc = FindObjectOfType<GameControl>();
		// Every room is revealed before any doors are forced open, and actionTarget plus each
		// entry of actionTargets must carry a Room component.
		if (actionType == actionType.RevealRoom)
		{
			actionTarget.GetComponent<Room>().RevealRoom();	
			foreach(GameObject go in actionTargets)
			{
				go.GetComponent<Room>().RevealRoom();	

			}
			actionTarget.GetComponent<Room>().ForceOpenAllDoors();	
			foreach(GameObject go in actionTargets)
			{
				go.GetComponent<Room>().ForceOpenAllDoors();	

			}

		}
		else if (actionType == actionType.Create)
		{
			actionTarget.SetActive(true);
			foreach(GameObject go in actionTargets)
			{
				go.SetActive(true);
				
			}
		}
		else if (actionType == actionType.UseItem)
		{
			//find item of type on current model
			Item usedItem = gc.selectedModelPiece.GetItemOfType(itemType);
			// If the selected piece holds no item of itemType, nothing happens; a found item is
			// used with a null argument.
			if (usedItem)
			{
				usedItem.UseItem(null);
			}
		}
		else if (actionType == actionType.Remove)
		{
			actionTarget.GetComponent<ModelPiece>().RemovePiece(2);
			foreach(GameObject go in actionTargets)
			{
				go.GetComponent<ModelPiece>().RemovePiece(2);
				
			}

		}
		else if (actionType == actionType.ChangeObjective)
		{
			// Overwrites the current prompt text; the earlier text is not kept.
			gc.currentMap.mapObjectivePrompt  = objectiveText;
		}
		else if (actionType == actionType.TutorialCard)
		{
			gc.tutorialMenu.ShowMenu(tutorialCard);
		}
		

	}


}
