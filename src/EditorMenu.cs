/*
 * Builds the editor's level picker. On enable it clears the old buttons and pages, then places one
 * unlocked LevelButton per level, up to numberOfLevels, in grids of 4 by 5 on page objects set
 * 1000 units apart. NextPage and PreviousPage slide all pages together by 1000 units in a
 * coroutine, and pagesMoving blocks a new slide until the current one ends. Picking a level stores
 * it as GameCtrl's selected level, opens the editor menu and builds the editor level from that
 * level's data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

public class EditorMenu : Menu
{
    public Transform
        levelButtonPrefab;
    /// <summary>
    /// Every level button this menu creates, destroyed by Clear on each enable; it is created in
    /// Awake so it already exists when OnEnable first runs.
    /// </summary>
    List<GameObject>
        gc;

	public GameObject nextButton;
	public GameObject previousButton;
	public float pageMovingTime;

	public int numberOfLevels;

	List<GameObject> pages;
	int pageIndex = 0;
	/// <summary>
	/// True while a slide coroutine runs; NextPage and PreviousPage return early while it is set.
	/// </summary>
	bool pagesMoving = false;

    void Clear()
    {
        foreach (GameObject obj in gc)
            Object.DestroyObject(obj);
        gc.Clear();
    }

    void Awake()
    {
        gc = new List<GameObject>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GameCtrl gameCtrl = GameCtrl.Instance;
        gameCtrl.IsInEditor = true;
		Clear();

		List<LevelData> levels = gameCtrl.levels.list;
		int levelCount = levels.Count;
		int buttonsInstantiated = 0;

		if (pages != null)
		{
			for (int i = 0; i < pages.Count; ++i)
			{
				Destroy(pages[i]);
			}
		}

		// Starts at -1 so the first page gets index 0; with no levels it stays -1, and NextPage
		// and PreviousPage then both return at their bounds checks.
		pageIndex = -1;
		pagesMoving = false;
		pages = new List<GameObject>();
		nextButton.SetActive(false);
		previousButton.SetActive(false);

		if (levelCount > 0)
		{
			++pageIndex;
			GameObject page = new GameObject();
			page.name = "Page " + (pageIndex + 1);
			page.transform.parent = this.transform;
			page.transform.localPosition = new Vector3(pageIndex * 1000, 0, 0);

			pages.Add(page);
		}

		if (levelCount > 0 && levelButtonPrefab != null)
		{
			int
				x = 0,
				y = 0;
			// Stops at whichever comes first, the level count or numberOfLevels.
			for (int i = 0; i < levels.Count && buttonsInstantiated < numberOfLevels; i++)
			{
				Transform infoButton = Instantiate(levelButtonPrefab) as Transform;
				gc.Add(infoButton.gameObject);
				infoButton.parent = pages[pageIndex].transform;
				// Columns are 180 apart and rows 100 apart: x from 0 to 3 gives -270, -90, 90 and
				// 270, and y from 0 to 4 gives 150 down to -250.
				infoButton.localPosition = new Vector3(-270 + x * 180, 150 - y * 100, 0);
	        
				LevelButton levelButton = infoButton.GetComponent<LevelButton>();
				levelButton.target = this.gameObject;
				levelButton.Locked = false;
				levelButton.NumStars = 0;
				// Button numbers start at 1, so the first button gets LevelNo 1.
				levelButton.LevelNo = ++buttonsInstantiated;
				if (++x > 3)
				{
					x = 0;
					// A page is full after 5 rows of 4, i.e. 20 buttons. The count check avoids
					// opening a page when no level is left to place or the cap is reached.
					if (++y > 4 && buttonsInstantiated < levels.Count && buttonsInstantiated < numberOfLevels)
					{
						// Create new page
						++pageIndex;

						GameObject page = new GameObject();
						page.name = "Page " + (pageIndex + 1);
						page.transform.parent = this.transform;
						// Each page sits 1000 units right of the one before, the same distance one
						// slide moves them, so page 2 is at 1000 and page 3 at 2000.
						page.transform.localPosition = new Vector3(pageIndex * 1000, 0, 0);

						pages.Add(page);
						y = 0;
						nextButton.SetActive(true);
					}
				}
			}

			// The layout loop leaves pageIndex at the last page created; resetting it to 0 matches
			// the first page, at position 0, being the one in view.
			pageIndex = 0;
		}
    }


    public void OnButtonBack()
    {
        GameCtrl.Instance.IsInEditor = false;
        Return();
    }

    public void OnSave()
    {
        GameCtrl.Instance.SaveLevels();
    }

    public void OnLoad()
    {
        GameCtrl.Instance.LoadLevels();
    }

    public void OnStartLevel(int level)
    {
        GameCtrl gameCtrl = GameCtrl.Instance;

        List<LevelData> levels = gameCtrl.levels.list;
        // Out-of-range indices are ignored, so nothing is selected or opened.
        if (level < 0 || level >= levels.Count)
            return;

        GameCtrl.Instance.selectedLevel = level;

        Call(menuManager.editor);

        gameCtrl.editorLevel.Create(gameCtrl.levels.list[gameCtrl.selectedLevel]);
        gameCtrl.StartEditor();
    }

	public void NextPage()
	{
		// Refuses on the last page or during a slide; both arrows stay hidden until the slide
		// finishes.
		if (pageIndex >= pages.Count - 1 || pagesMoving)
		{
			return;
		}

		pageIndex++;
		pagesMoving = true;

		nextButton.SetActive(false);
		previousButton.SetActive(false);

		StartCoroutine(SlideToNextPage());
	}
    
	/// <summary>
	/// Moves all pages left at 1000 units per second until pageMovingTime has passed, then corrects
	/// by the difference so the total shift is exactly 1000. For example, frames adding up to 1.02
	/// s move 1020 and the correction moves back 20; a shorter time leaves the rest to one final
	/// jump.
	/// </summary>
	IEnumerator SlideToNextPage()
	{
		float timer = 0;
		float offset = 0.0f;

		while (timer < pageMovingTime)
		{
			foreach (GameObject page in pages)
			{
				page.transform.Translate(Vector3.left * 1000 * Time.deltaTime);
			}
			timer += Time.deltaTime;
			offset += 1000 * Time.deltaTime;
			yield return null;
		}

		offset -= 1000;
		if (offset != 0)
		{
			foreach (GameObject page in pages)
			{
				page.transform.Translate(Vector3.right * offset);
			}
		}

		// Next stays hidden on the last page, while Previous is always shown after a forward
		// slide.
		nextButton.SetActive(pageIndex == pages.Count - 1 ? false : true);
		previousButton.SetActive(true);
		pagesMoving = false;
	}

	public void PreviousPage()
	{
		if (pageIndex <= 0 || pagesMoving)
		{
			return;
		}
		
		pageIndex--;
		pagesMoving = true;

		nextButton.SetActive(false);
		previousButton.SetActive(false);

		StartCoroutine(SlideToPreviousPage());
	}

	/// <summary>
	/// Mirror of SlideToNextPage: it moves right and corrects the difference to the left.
	/// </summary>
	IEnumerator SlideToPreviousPage()
	{
		float timer = 0;
		float offset = 0.0f;
		
		while (timer < pageMovingTime)
		{
			foreach (GameObject page in pages)
			{
				page.transform.Translate(Vector3.right * 1000 * Time.deltaTime);
			}
			timer += Time.deltaTime;
			offset += 1000 * Time.deltaTime;
			yield return null;
		}

		offset -= 1000;
		if (offset != 0)
		{
			foreach (GameObject page in pages)
			{
				page.transform.Translate(Vector3.left * offset);
			}
		}

		previousButton.SetActive(pageIndex == 0 ? false : true);
		nextButton.SetActive(true);
		pagesMoving = false;
	}
}
