// Stand-in for the AR device plug-in (UnityEngine.XR.iOS): one device that sees a horizontal plane
// at world y = 0. HitTest casts from Camera.main through a viewport point onto that plane for the
// plane result types and finds no feature points. As on the device, a hit's worldTransform is in the
// device's right-handed space (z turned over) and UnityARMatrixOps.GetPosition turns it back.
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
	public struct ARPoint
	{
		public double x;
		public double y;
	}

	public enum ARHitTestResultType
	{
		ARHitTestResultTypeFeaturePoint = 1,
		ARHitTestResultTypeHorizontalPlane = 2,
		ARHitTestResultTypeExistingPlaneUsingExtent = 16,
	}

	public struct ARHitTestResult
	{
		public ARHitTestResultType type;
		public Matrix4x4 worldTransform;
	}

	public class UnityARSessionNativeInterface
	{
		static UnityARSessionNativeInterface session;

		public static UnityARSessionNativeInterface GetARSessionNativeInterface()
		{
			if (session == null) session = new UnityARSessionNativeInterface();
			return session;
		}

		/// <summary>Hits of the ray through the viewport point (0..1 on each axis) with the seen plane.</summary>
		public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
		{
			List<ARHitTestResult> results = new List<ARHitTestResult>();
			if (types == ARHitTestResultType.ARHitTestResultTypeFeaturePoint || Camera.main == null) return results;
			Ray ray = Camera.main.ScreenPointToRay(new Vector3((float)point.x * Screen.width, (float)point.y * Screen.height, 0f));
			if (ray.direction.y == 0f) return results;
			float distance = -ray.origin.y / ray.direction.y;
			if (distance < 0f) return results;
			Vector3 hit = ray.origin + ray.direction * distance;
			Matrix4x4 m = Matrix4x4.identity;
			m.m03 = hit.x;
			m.m13 = 0f;
			m.m23 = -hit.z;
			results.Add(new ARHitTestResult { type = types, worldTransform = m });
			return results;
		}
	}

	public static class UnityARMatrixOps
	{
		public static Vector3 GetPosition(Matrix4x4 matrix)
		{
			return new Vector3(matrix.m03, matrix.m13, -matrix.m23);
		}
	}
}
