// Stand-in for Unity's Animator: no animation is played; the parameters the game sets are kept so
// they can be read back (a trigger reads as a set bool).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetTrigger(string name) { parameters[name] = true; }

		public void SetBool(string name, bool value) { parameters[name] = value; }

		public bool GetBool(string name)
		{
			bool value;
			return parameters.TryGetValue(name, out value) && value;
		}
	}
}
