using UnityEngine;
using System.Collections.Generic;

public class TriggerPoint : ModelPiece
{

	public List<ModelPiece> specificModelsTriggerOnly; //trigger only works if one of the models is touching
	public bool multipleTriggers = false; //can this trigger more than once?

	/// <summary>
	/// A repeatable trigger runs its Remove-type actions and stays; otherwise the piece itself is
	/// removed.
	/// </summary>
	public void FireTrigger()
	{
		if (multipleTriggers)
		{
			TriggerAction[] actions = GetComponents<TriggerAction>();
			foreach (TriggerAction action in actions)
			{
				action.TriggerRemoveAction();
			}
		}
		else
		{
			RemovePiece(1);
		}

	}



}
