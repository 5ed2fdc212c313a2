/*
 * Win screen that fades in on activation. When shown, it lists every treasure found by each hero
 * in gc.heroes, the party's summed gold and the map's quest reward, then sets the game state back
 * to Menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameWinMenu : MonoBehaviour
{

	public Text titleText;
	public GameControl gc;

	void Start()
	{

	}

	void Update()
	{

	}

	private void OnEnable()
	{
		GetComponent<CanvasGroup>().alpha = 0;
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1, 0.7f).setEase(LeanTweenType.easeOutSine);
	}

	public void ShowMenu()
	{
		gameObject.SetActive(true);

		string titleString = "Our Heroes are Victorious!\n\nTreasure found:\n\n";
		int totalGoldFound = 0;

		foreach (Hero h in gc.heroes)
		{
			foreach (Treasure t in h.treasureFound)
			{
				titleString = titleString + t.treasureName + "\n\n";
			}
			totalGoldFound += h.GetGoldCount();
		}
		titleString = titleString + "\nParty Gold found: " + totalGoldFound + " Gold\n\n";
		titleString = titleString + "Quest reward: " + gc.currentMap.goldReward + " Gold\n\n";
		titleString = titleString + "Proceed to your next adventure!";
		titleText.text = titleString;

		// In the Menu state, CameraControl tweens the camera to its menu view.
		gc.gameState = GameState.Menu;

	}

	public void HideMenu()
	{
		LeanTween.cancel(gameObject);
		gameObject.SetActive(false);
	}

}
