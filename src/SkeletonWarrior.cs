/*
 * Skeleton warrior enemy with the same hit rules as the archer, reusing the base minion setup and
 * per-frame behaviour unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkeletonWarrior : EnemyMinion 
{
    public GameObject pileOfBonesPrefab;

    // Use this for initialization
	public override void Start ()
    {
        base.Start();
	}
	
	// Update is called once per frame
	public override void Update ()
    {
        base.Update();
	}

	public override WoundEffects AddWounds(int hits)
	{
		Debug.Log("SkeletonWarrior taken a hit");
        // The hit count picks the outcome: 1 does nothing, 2 leaves a bone pile under the same
        // parent with the same local position and rotation, and 3 or more destroys it. Anything
        // below 1 returns Nothing.
        if (hits == 1)
		{
			Debug.Log("No Effect");
		}
		else if (hits == 2)
		{
			Debug.Log("Boned");
			GameObject pileOfBonesGO = Instantiate(pileOfBonesPrefab, transform.parent);
			pileOfBonesGO.transform.localPosition = transform.localPosition;
			pileOfBonesGO.transform.rotation = transform.rotation;

			// Both lethal paths clear this piece from its tiles' occupant lists before animating
			// death and removing the piece after 2 seconds.
			foreach (FloorTile tile in currentTiles)
			{
				tile.occupyingModelPieces.Remove(this);
			}

			AnimateDeath();
			RemovePiece(2f);
			return WoundEffects.Boned;
		}
		else if (hits >= 3)
		{
			Debug.Log("Destroyed");
			foreach (FloorTile tile in currentTiles)
			{
				tile.occupyingModelPieces.Remove(this);
			}

			AnimateDeath();
			RemovePiece(2f);
			return WoundEffects.Destroyed;
		}

		return WoundEffects.Nothing;
	}
}
