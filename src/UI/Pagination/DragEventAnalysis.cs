/*
 * Classifies a pointer drag by its delta: the axis with the larger absolute movement wins, and
 * equal magnitudes, including a zero delta, give None.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Pagination
{
	public class DragEventAnalysis
	{

		public enum eDragPlane
		{
			Horizontal = 0,
			Vertical = 1,
			None = 2,
		}

		public DragEventAnalysis(PointerEventData data)
		{
			this.data = data;
		}

		private PointerEventData data;

		public eDragPlane DragPlane
		{
			get 
			{
				// For a delta of (3, -5), 5 exceeds 3, giving Vertical.
				if(Math.Abs(data.delta.x) > Math.Abs(data.delta.y))
					return eDragPlane.Horizontal;
				else if(Math.Abs(data.delta.y) > Math.Abs(data.delta.x))
					return eDragPlane.Vertical;
				else
					return eDragPlane.None;
			}
		}
	}
}
