using UnityEngine;

/// <summary>
/// Lists the levels. Level 0 is always open; winning a level opens the next one, kept in
/// PlayerPrefs.
/// </summary>
public class LevelSelectMenu : MonoBehaviour
{
	public GameControl gc;

	public void ShowMenu()
	{
		gameObject.SetActive(true);
		GetComponent<CanvasGroup>().alpha = 0f;
		// Cancelling stops a running hide tween whose completion would otherwise deactivate the
		// menu right after it opens.
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1f, 0.7f).setEase(LeanTweenType.easeOutSine);
	}

	public void HideMenu()
	{
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0f, 0.7f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
			gameObject.SetActive(false);
		});
	}

	bool IsLevelUnlocked(int level)
	{
		return level < gc.maps.Length && (level == 0 || level <= PlayerPrefs.GetInt("UnlockedLevel"));
	}

	/// <summary>
	/// A level button: sets up an unlocked level's map and shows its story. A locked level is refused.
	/// </summary>
	public void SelectLevel(int level)
	{
		if (!IsLevelUnlocked(level))
		{
			Debug.Log("Level " + level + " is locked");
			return;
		}

		gc.SetupMap(level);
		// NarrativeMenu.NextButton starts play only in this state.
		gc.gameState = GameState.NarrativeMenu;
		gc.ShowCurrentLevelStory();
	}

	/// <summary>
	/// Called when a level is won: opens the level after it.
	/// </summary>
	public void UnlockLevelIfRequired(int level)
	{
		if (PlayerPrefs.GetInt("UnlockedLevel") < level + 1)
		{
			PlayerPrefs.SetInt("UnlockedLevel", level + 1);
		}
	}
}
