/*
 * Switches the game between the normal view and an AR view: entering shrinks the shared game world
 * by aRScale, swaps the main camera for the AR camera and shadow plane, rescales every
 * ParticleScale and fades this menu in, and exiting reverses each step. PositionBoard places the
 * shrunken world on a surface hit at the centre of the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

public class ARModeMenu : MonoBehaviour
{

	public GameControl gc;
	public GameObject mainCamera;
	public GameObject aRCameraManager;
	public GameObject aRshadowPlane;

	/// <summary>
	/// With 20, the world's local scale and gc.worldScale both become 0.05 in AR.
	/// </summary>
	float aRScale = 20f;

	void Start()
	{

	}

	void Update()
	{

	}

	public void StartARMode()
	{
		gc.worldScale = 1f / aRScale;
		mainCamera.SetActive(false);
		gameObject.SetActive(true);
		gc.gameWorld.localScale = Vector3.one / aRScale;
		aRCameraManager.SetActive(true);
		aRshadowPlane.SetActive(true);

		foreach (ParticleScale ps in FindObjectsOfType<ParticleScale>())
		{
			ps.DoScale(1f / aRScale);
		}

		GetComponent<CanvasGroup>().alpha = 0f;
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1f, 0.7f).setEase(LeanTweenType.easeOutSine);

		gc.currentTableTop = -2;
		gc.ChangeTableTop();
	}

	public void ExitARMode()
	{
		gc.worldScale = 1f;
		gameObject.SetActive(false);
		gc.gameWorld.localScale = Vector3.one;
		// Position and rotation are reset because PositionBoard moves and turns the world while in
		// AR.
		gc.gameWorld.position = Vector3.zero;
		gc.gameWorld.rotation = Quaternion.Euler(Vector3.zero);
		mainCamera.SetActive(true);
		aRCameraManager.SetActive(false);
		aRshadowPlane.SetActive(false);

		foreach (ParticleScale ps in FindObjectsOfType<ParticleScale>())
		{
			// Multiplying by aRScale undoes the 1/aRScale factor passed on entry.
			ps.DoScale(aRScale);
		}

		gc.ChangeTableTop();
		gc.ShowMainMenu();
	}

	public void PositionBoard()
	{

		Vector3 point = Camera.main.ScreenToViewportPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
		ARPoint screenPos = new ARPoint
		{
			x = point.x,
			y = point.y
		};

		ARHitTestResultType[] resultTypes = {
			ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent,
			ARHitTestResultType.ARHitTestResultTypeHorizontalPlane,
			ARHitTestResultType.ARHitTestResultTypeFeaturePoint
		};

		// Types are tried from plane extents down to feature points, and only the first hit of the
		// first type that returns any result is used.
		foreach (ARHitTestResultType resultType in resultTypes)
		{
			List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface().HitTest(screenPos, resultType);
			if (hitResults.Count > 0)
			{
				foreach (ARHitTestResult hitResult in hitResults)
				{
					gc.gameWorld.position = UnityARMatrixOps.GetPosition(hitResult.worldTransform);
					Quaternion newRot = Quaternion.LookRotation(gc.gameWorld.position - Camera.main.transform.position);
					gc.gameWorld.rotation = Quaternion.Euler(0, newRot.eulerAngles.y + 90, 0);

					return;
				}
			}
		}
	}

}
