/*
 * Drives the board camera after other updates each frame. In the menu state it tweens to menuView,
 * during a fight it tweens to the midpoint between attacker and defender, and while interactions
 * are disabled it tweens to the selected piece or to gc.cameraFocus. When interactions are
 * enabled, the pointer is off UI and no tween is running, the player can drag to pan and pinch to
 * change the orthographic size. Panning anchors on world points found by raycasts, and
 * Vector3.zero in firstMousePos means there is no anchor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraControl : MonoBehaviour
{

	public Vector3 positionOffset;
	public Vector3 angleOffset;
	public float swipeRatioFromCenter;
	Vector3 firstMousePos;
	Vector3 lastMousePos;
	public Vector3 idealPosition;
	public Quaternion idealRotation;
	public GameControl gc;
	public float minY;
	public float maxY;
	public float touchDistance;
	public float newTouchDist;
	public Transform menuView;

	void Start()
	{
		idealPosition = positionOffset;
	}

	void LateUpdate()
	{
		if (gc.gameState == GameState.Menu)
		{
			// A tween starts only when none is running on this object, so the camera is not
			// restarted every frame.
			if (!LeanTween.isTweening(gameObject))
			{
				LeanTween.move(gameObject, menuView.position, 0.95f).setEase(LeanTweenType.easeInOutSine);
				LeanTween.rotate(gameObject, menuView.rotation.eulerAngles, 0.95f).setEase(LeanTweenType.easeInOutSine);
			}
		}
		else
		{
			if (gc.selectedModelPiece != null)
			{
				if (gc.defendingModelPiece != null)
				{
					Vector3 diffBetweenModels = gc.selectedModelPiece.transform.position - gc.defendingModelPiece.transform.position;
					// Midpoint of the two pieces: an attacker at (4,0,0) and a defender at (0,0,0)
					// give (2,0,0), plus positionOffset.
					Vector3 focusPoint = gc.defendingModelPiece.transform.position + diffBetweenModels / 2 + positionOffset;

					if (!LeanTween.isTweening(gameObject))
					{
						LeanTween.move(gameObject, focusPoint, 1).setEase(LeanTweenType.easeInOutSine);
					}
				}
				else
				{
					if (gc.disableInteractions)
					{
						idealPosition = gc.selectedModelPiece.transform.position + positionOffset;
						if (!LeanTween.isTweening(gameObject))
						{
							LeanTween.move(gameObject, idealPosition, 0.95f).setEase(LeanTweenType.easeInOutSine);
							LeanTween.rotate(gameObject, angleOffset, 0.95f).setEase(LeanTweenType.easeInOutSine);
						}
					}
				}
			}
			else
			{
				if (gc.disableInteractions)
				{
					idealPosition = gc.cameraFocus + positionOffset;
					if (!LeanTween.isTweening(gameObject))
					{
						LeanTween.move(gameObject, idealPosition, 0.95f).setEase(LeanTweenType.easeInOutSine);
						LeanTween.rotate(gameObject, angleOffset, 0.95f).setEase(LeanTweenType.easeInOutSine);
					}
				}
			}
		}

		// Manual control runs only when no tween is playing, so input never fights an automatic
		// move.
		if (!gc.disableInteractions && !gc.IsPointerOverUIObject() && !LeanTween.isTweening(gameObject))
		{
			idealRotation = Quaternion.Euler(angleOffset);
			// Eases the tilt back to angleOffset at up to 60 degrees per second.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, idealRotation, Time.deltaTime * 60);

			if (Input.touchCount > 1)
			{
				if (Input.touches[1].phase == TouchPhase.Began)
				{
					touchDistance = Vector2.Distance(Input.touches[1].position, Input.touches[0].position);
				}
				// The change in finger spread, relative to the previous spread, is subtracted from
				// the orthographic size and clamped to 2..5. For example, a spread that grows from
				// 100 to 150 pixels gives 0.5, so a size of 4 becomes 3.5.
				if (newTouchDist != Vector2.Distance(Input.touches[1].position, Input.touches[0].position))
				{
					newTouchDist = Vector2.Distance(Input.touches[1].position, Input.touches[0].position);
					float touchDifference = (newTouchDist - touchDistance) / (touchDistance);
					float fov = Mathf.Max(Mathf.Min(GetComponent<Camera>().orthographicSize - touchDifference, 5), 2);
					GetComponent<Camera>().orthographicSize = fov;
					touchDistance = Vector2.Distance(Input.touches[1].position, Input.touches[0].position);
				}
				// When one finger of a pinch lifts, the pan anchor is cleared so the finger that
				// stays down sets a new one on the board and the camera does not jump.
				if (Input.touches[1].phase == TouchPhase.Ended)
				{
					firstMousePos = Vector3.zero;
				}
				if (Input.touches[0].phase == TouchPhase.Ended)
				{
					firstMousePos = Vector3.zero;
				}
			}
			else
			{
				if (Input.GetMouseButtonDown(0))
				{
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					if (Physics.Raycast(ray.origin, ray.direction, out hit))
					{
						if (hit.collider)
						{
							firstMousePos = hit.point;
						}
					}
				}

				if (Input.GetMouseButton(0))
				{
					// Zero means there is no anchor yet, for example after a pinch ends or when a
					// drag starts off geometry.
					if (firstMousePos == Vector3.zero)
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						if (Physics.Raycast(ray.origin, ray.direction, out hit))
						{
							if (hit.collider)
							{
								firstMousePos = hit.point;
							}
						}
					}

					if (!gc.disableInteractions)
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						if (Physics.Raycast(ray.origin, ray.direction, out hit))
						{
							if (hit.collider)
							{
								lastMousePos = hit.point;
							}
						}
					}
					else
					{
						lastMousePos = firstMousePos;
					}

					// The offset from the anchor to the current hit point is added to the camera
					// in x and z, so the board point under the finger stays under it.
					float zAdded = firstMousePos.z - lastMousePos.z;
					float xAdded = firstMousePos.x - lastMousePos.x;

					// A move that would put the camera 20 units or more from the world origin is
					// dropped.
					if (Vector3.Distance(transform.position + Vector3.forward * zAdded + Vector3.right * xAdded, Vector3.zero) < 20)
					{
						transform.position = transform.position + Vector3.forward * zAdded + Vector3.right * xAdded;
					}

					//Check whether it's over geometry before setting first touch pos
					Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit2;
					if (Physics.Raycast(r.origin, r.direction, out hit2))
					{
						if (hit2.collider)
						{
							// Re-anchoring on each frame's hit makes the next frame's offset cover
							// only the latest finger motion.
							firstMousePos = hit2.point;
						}
					}
				}

				if (Input.GetMouseButtonUp(0))
				{
					firstMousePos = Vector3.zero;
				}
			}
		}
		else
		{
			// Any frame without manual control clears the anchor, so a later drag starts fresh.
			firstMousePos = Vector3.zero;
		}
	}
}
