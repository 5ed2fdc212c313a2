using UnityEngine;

public class ParticleScale : MonoBehaviour
{
    public GameControl gc;
    public float currentScale = 1f;

    private void Start()
    {
        gc = FindObjectOfType<GameControl>();
    }

    private void OnEnable()
    {
        // OnEnable can run before Start, so the lookup is repeated here.
        if (!gc)
        {
            gc = FindObjectOfType<GameControl>();
        }

        // Rescales only while the AR menu is active, using the game world's x scale as a uniform
        // factor.
        if (gc.aRModeMenu.gameObject.activeInHierarchy) // Are we in AR?
        {
            DoScale(gc.gameWorld.localScale.x);
        }
    }

    /// <summary>
    /// Scales the particle system
    /// </summary>
    /// <param name="scaleSize">How much to scale the particles</param>
    public void DoScale(float scaleSize)
    {
        // Applies at most one shrink and one grow. For example, a second 0.1 after a first 0.1 is
        // ignored, and the scale stays at 0.1. A factor of exactly 1 always passes and changes
        // nothing.
        if ((scaleSize > 1 && currentScale >= 1f) || (scaleSize < 1 && currentScale < 1f))
        {
            return;
        }
        currentScale *= scaleSize;
        ParticleScaler.Scale(GetComponent<ParticleSystem>(), scaleSize, true, null);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
