/*
 * Holds the name, description and sprite that TutorialMenu shows for one card.
 */
using UnityEngine;

public class TutorialCard : MonoBehaviour
{
	public string cardName;
	public string cardDescription;
	public Sprite sprite;
	private GameControl gc;

	void Start()
	{
		gc = FindObjectOfType<GameControl>();
	}

	void Update()
	{

	}
}
