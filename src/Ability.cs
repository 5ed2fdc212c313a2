using UnityEngine;

/// <summary>
/// Data for one ability a piece has, such as Ethereal or Regenerate.
/// </summary>
public class Ability : MonoBehaviour
{
    public string abilityName;
    public AbilityType abilityType;
    public string abilityDescription;
}
