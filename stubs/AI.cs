// Stand-in for Unity's UnityEngine.AI (navigation). HeroSpawnPoint names the namespace and calls
// nothing in it.
namespace UnityEngine.AI
{
	public static class NavMesh { }
}
