/*
 * Skeleton archer enemy that keeps the shared minion start-up and per-frame behaviour and only
 * changes how incoming hits resolve.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkeletonArcher : EnemyMinion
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
		Debug.Log("SkeletonArcher\t taken a hit");
		// One hit has no effect, exactly two leave a bone pile posed like the skeleton, and three
		// or more destroy it outright. Zero or negative hits fall through to Nothing.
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

			// Unregistering from every occupied tile frees those tiles at once, before the
			// 2-second delayed removal takes the piece away.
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
