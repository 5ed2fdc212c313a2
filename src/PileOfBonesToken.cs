/*
 * Turns this token into an undead model. RaiseDeadOfType takes the first prefab in undeadPrefabs
 * that has a component of the named type, spawns it at the token's local position and rotation
 * under the same parent, removes the token with RemovePiece, and runs SpawnModelSetup on the
 * spawn. If no prefab matches, it returns null and leaves the token.
 */
using UnityEngine;

public class PileOfBonesToken : ModelPiece
{
    public GameObject[] undeadPrefabs;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public GameObject RaiseDeadOfType(string undeadType)
    {
        foreach (GameObject g in undeadPrefabs)
        {
            if (g.GetComponent(undeadType) != null)
            {
                GameObject raisee = RaiseDead(g);
                ((ModelPiece)raisee.GetComponent(undeadType)).SpawnModelSetup();
                return raisee;
            }
        }
        return null;
    }

    private GameObject RaiseDead(GameObject prefab)
    {
        GameObject spawn = Instantiate(prefab, transform.parent);
        spawn.transform.localPosition = transform.localPosition;
        spawn.transform.rotation = transform.rotation;
        RemovePiece();
        return spawn;
    }
}
