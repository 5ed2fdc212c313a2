// Stand-in for Unity's UnityEngine.SceneManagement. The game only names the namespace (GameControl,
// OverlayMenu) and calls nothing in it; the host builds the one scene itself.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
