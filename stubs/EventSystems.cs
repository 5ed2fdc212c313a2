// Stand-in for Unity's UnityEngine.EventSystems: the current EventSystem and pointer event data.
// The UI raycast finds nothing under the pointer (the host presses buttons with its `click` command).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		void OnEnable() { current = this; }

		void OnDisable() { if (current == this) current = null; }

		/// <summary>Clears the results: no UI is hit.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult { }
}
