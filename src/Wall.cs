using UnityEngine;

/// <summary>
/// A wall on one open side of a floor tile; direction is that side in degrees (0, 90, 180 or 270).
/// </summary>
public class Wall : MonoBehaviour
{
    public int direction;
}
