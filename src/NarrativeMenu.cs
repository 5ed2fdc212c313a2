/*
 * Shows a scrolling story made of a header page followed by text and image pages. The pages are
 * taken from the current map's intro or aftermath lists. Each NextButton press adds one page and
 * tweens the slider panel up so the newest page sits in view. Once every page is shown, the game
 * state decides whether to start the map or open the win or lose menu. The player can drag the
 * panel by hand while no tween is running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NarrativeMenu : MonoBehaviour
{
    private Vector3 originalMousePos;
    public Transform sliderPanel;
    public GameObject headerPagePrefab;
    public GameObject normalPagePrefab;
    public GameObject imagePagePrefab;
    /// <summary>
    /// Mixed list that holds strings for text pages and Sprites for image pages, in display order.
    /// </summary>
    public List<System.Object> pages = new List<System.Object>();
    /// <summary>
    /// Running sum of the heights of the pages drawn so far, header included. It is used to work
    /// out how far to scroll.
    /// </summary>
    public float combinedHeightOfPages;
    /// <summary>
    /// Index of the next entry in pages to draw, which also equals the number of entries already
    /// shown.
    /// </summary>
    public int currentPageNumber;
    public GameControl gc;
    public AudioClip audioPageTurn;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        // Fades the menu in from transparent each time it is enabled.
        LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1, 0.7f).setEase(LeanTweenType.easeOutSine);
    }

    /// <summary>
    /// Records where the pointer started, so that Dragging can measure movement from here.
    /// </summary>
    public void InitialDrag()
    {
        originalMousePos = Input.mousePosition;
    }

    public void Dragging()
    {
        // Ignores dragging while a scroll tween is running, so the drag and the tween don't fight
        // over the position.
        if (!LeanTween.isTweening(sliderPanel.gameObject))
        {
            float dy = Input.mousePosition.y - originalMousePos.y;
            // Converts the vertical pointer movement into a fraction of the screen height before
            // moving the panel.
            sliderPanel.Translate(Vector3.up * dy / Screen.height);
            // Resets the reference point so the next call moves the panel only by the new
            // movement.
            originalMousePos = Input.mousePosition;
        }
    }

    /// <summary>
    /// Resets the panel, the height sum and the page index. The Draw methods call it first so that
    /// a reopened menu starts clean.
    /// </summary>
    public void ClearNarrative()
    {
        foreach (Transform child in sliderPanel)
        {
            Destroy(child.gameObject);
        }
        combinedHeightOfPages = 0;
        pages.Clear();
        currentPageNumber = 0;
    }

    public void DrawCurrentAdventure()
    {
        gameObject.SetActive(true);
        ClearNarrative();
        GameObject pageGO = Instantiate(headerPagePrefab, sliderPanel);
        pageGO.transform.Find("HeaderText").GetComponent<Text>().text = gc.currentMap.mapName;
        LeanTween.alphaCanvas(pageGO.GetComponent<CanvasGroup>(), 1, 0.7f);
        // The header's height counts toward scrolling even though it is not an entry in pages.
        combinedHeightOfPages += pageGO.GetComponent<RectTransform>().sizeDelta.y;
        pages.AddRange(gc.currentMap.storyIntro);
        DrawNextPage();
    }

    public void DrawCurrentAdventureAftermath()
    {
        gameObject.SetActive(true);
        ClearNarrative();
        GameObject pageGO = Instantiate(headerPagePrefab, sliderPanel);
        pageGO.transform.Find("HeaderText").GetComponent<Text>().text = gc.currentMap.mapName + " Completed";
        LeanTween.alphaCanvas(pageGO.GetComponent<CanvasGroup>(), 1, 0.7f);
        combinedHeightOfPages += pageGO.GetComponent<RectTransform>().sizeDelta.y;
        pages.AddRange(gc.currentMap.storyAftermath);
        DrawNextPage();
    }

    public void DrawNextPage()
    {
        gc.PlayClip(audioPageTurn);
        // Only strings and Sprites create a page. Any other type adds nothing but still scrolls
        // and advances the index.
        System.Object pageObject = pages[currentPageNumber];
        if (pageObject.GetType().ToString() == "System.String")
        {
            GameObject pageGO = Instantiate(normalPagePrefab, sliderPanel);
            pageGO.transform.Find("NormalText").GetComponent<Text>().text = (string)pageObject;
            LeanTween.color(pageGO.GetComponent<RectTransform>(), Color.white, 1);
            combinedHeightOfPages += pageGO.GetComponent<RectTransform>().sizeDelta.y;
        }
        else if (pageObject.GetType() == typeof(Sprite))
        {
            GameObject pageGO = Instantiate(imagePagePrefab, sliderPanel);
            pageGO.transform.Find("Image").GetComponent<Image>().sprite = (Sprite)pageObject;
            LeanTween.color(pageGO.GetComponent<RectTransform>(), Color.white, 1);
            combinedHeightOfPages += pageGO.GetComponent<RectTransform>().sizeDelta.y;
        }
        //Set 0 point and tween to new position
        //additional distance to group for spacing
        LeanTween.cancel(sliderPanel.gameObject);
        Vector3 oldPos = sliderPanel.transform.localPosition;
        // Sets the target anchored position only to read the local Y it produces, then restores
        // the old position so the tween can run from it. Example: a header of 100, a first page of
        // 300 and page 0 give 400 - 200 + 0 = 200. A second page of 300 then gives 700 - 200 + 20
        // × 1 = 520 with a spacing of 20.
        sliderPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.up * (combinedHeightOfPages - 200 + sliderPanel.GetComponent<VerticalLayoutGroup>().spacing * currentPageNumber);
        float newY = sliderPanel.transform.localPosition.y;
        sliderPanel.transform.localPosition = oldPos;
        LeanTween.moveLocalY(sliderPanel.gameObject, newY, 1).setEase(LeanTweenType.easeInOutSine);
        // The index advances after drawing, so NextButton sees pages.Count exactly when the last
        // page is on screen.
        currentPageNumber++;
    }

    public void NextButton()
    {
        // After the last page, the game state picks what follows. Other states leave the menu
        // open.
        if(currentPageNumber == pages.Count)
        {
            if(gc.gameState == GameState.NarrativeMenu) { gc.StartNewGameOnCurrentMap(); }
            else if (gc.gameState == GameState.PlayerWonEndGame)
            {
                gameObject.SetActive(false);
                gc.endGameWinMenu.ShowMenu();
            }
            else if (gc.gameState == GameState.PlayerLostEndGame)
            {
                gameObject.SetActive(false);
                gc.endGameLoseMenu.ShowMenu();
            }
        }
        else
        {
            DrawNextPage();
        }
    }
    public void HideMenu()
    {
        // Stops any fade still running on this object before hiding it.
        LeanTween.cancel(gameObject);
        gameObject.SetActive(false);
    }
}
