/*
 * Holds a die piece. Setting testOn makes the next frame tween the die's local rotation to the
 * angles ForceDiceSide gives for numberInt, over one second after a one-second delay. spinVal
 * advances 90 per second and wraps at 360, and PopOff destroys the die.
 */
using UnityEngine;

public class DiceControl : MonoBehaviour
{

	public bool testOn;
	public int numberInt = 6;
	public GameControl gc;
	Vector3 lastContactTouchPosition;
	public bool selected;
	Vector3 lastSelectedPosition;
	float spinVal;

	void Start()
	{
		gc = FindObjectOfType<GameControl>();
		selected = false;
	}

	void Update()
	{
		if (testOn)
		{
			float time = 2;
			LeanTween.rotateLocal(
				gameObject,
				ForceDiceSide(numberInt),
				time / 2
				).setDelay(time / 2);
			testOn = false;
		}

		spinVal += Time.deltaTime * 90;
		if (spinVal >= 360)
		{
			spinVal = 0;
		}

	}

	Vector3 ForceDiceSide(int side)
	{

		switch (side)
		{
			case 1:
				return new Vector3(-90, 0, 1);
			case 2:
				return new Vector3(180, 0, 0);
			case 3:
				return new Vector3(0, 0, -90);
			case 4:
				return new Vector3(0, 0, 90);
			case 5:
				return new Vector3(0, 90, 0);
			case 6:
				return new Vector3(90, 0, 0);
		}
		// A side outside 1..6 gets a zero rotation.
		return Vector3.zero;

	}

	public void PopOff()
	{
		Destroy(gameObject);
	}

}
