using UnityEngine;

/// <summary>
/// Minion that adds nothing to EnemyMinion's Start and Update.
/// </summary>
public class Orc : EnemyMinion
{
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }
}
