/*
 * Builds a paged grid of level buttons from GameCtrl's level list each time the menu is enabled,
 * and slides between the pages with next and previous arrows. OnEnable destroys the old buttons
 * and pages, then lays out up to 30 buttons, 20 per page, on page objects spaced 1000 units apart
 * along x. NextPage and PreviousPage change pageIndex first and then start a coroutine that shifts
 * every page by one page width. While a slide runs, pagesMoving blocks a second one, and the
 * coroutine decides which arrows to show again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelMenu : Menu
{
	public Transform		levelButtonPrefab;
	public GameObject		nextButton;
	public GameObject		previousButton;
	public float			pageMovingTime;
	
	/// <summary>
	/// Every instantiated level button, kept so Clear can destroy them all on the next OnEnable.
	/// </summary>
	private List<GameObject>	gc;
	private List<GameObject>	pages;
	private int					pageIndex;
	private bool				pagesMoving;
	
	private void Clear()
	{
		foreach (GameObject go in gc)
			DestroyObject(go);
		gc.Clear();
	}
	
	void Awake()
	{
		// Awake runs before the first OnEnable, so this list exists when Clear iterates it.
		gc = new List<GameObject>();
	}
	
    protected override void OnEnable()
	{
        base.OnEnable();
		
        // Hard cap on buttons; at 20 per page this allows at most two pages.
        int totalNumber = 30;
		Clear();

		List<LevelData> levels = GameCtrl.Instance.levels.list;
		int count = levels.Count;
		int buttonCount = 0;
		
		// Destroy Pages (if any)
		if (pages != null)
		{
			for (int i=0; i<pages.Count; i++)
				Destroy(pages[i]);
		}
		// Starts at -1 so that the first page created below becomes index 0.
		pageIndex = -1;
		pagesMoving = false;

		// Create Pages
		pages = new List<GameObject>();
		// Both arrows start hidden; next is shown only once a second page is created.
		nextButton.SetActive(false);
		previousButton.SetActive(false);
		if (count > 0)
		{
			pageIndex = pageIndex + 1;
			GameObject pg = new GameObject();
			pg.name = "Page " + (pageIndex + 1);
			pg.transform.parent = this.transform;
			// Page n sits at x = n*1000, the same distance the slide coroutines move, so after one
			// slide the next page takes the first page's place.
			pg.transform.localPosition = new Vector3(pageIndex*1000, 0, 0);
			pages.Add(pg);
		}

        if (count > 0 && levelButtonPrefab != null)
        {
			int column = 0;
			int row = 0;
            for (int n = 0; n < levels.Count && buttonCount < totalNumber; n++)
            {
                Transform buttonTransform = (Transform)UnityEngine.Object.Instantiate(this.levelButtonPrefab);
                gc.Add(buttonTransform.gameObject);
                buttonTransform.parent = pages[pageIndex].transform;
				// Columns sit 180 apart starting at x -270, rows 100 apart starting at y 150;
				// column 3, row 4 gives (270, -250).
				buttonTransform.localPosition = new Vector3(-270f+(column*180), 150f-(row*100), 0f);
                LevelButton button = buttonTransform.GetComponent<LevelButton>();
                button.target = base.gameObject;
                button.Locked = !levels[n].isUnlocked;
                // Locked levels get 0 stars. Otherwise a best user time under bestTime gives 3,
                // under stdTime gives 2, and anything else gives 1; with bestTime 30 and stdTime
                // 45, a time of 40 gives 2.
                if (button.Locked)
                {
                    button.NumStars = 0;

				}
                else
                {
                    if (levels[n].bestUserTime < levels[n].bestTime)
                    {
                        button.NumStars = 3;
                    }
                    else if (levels[n].bestUserTime < levels[n].stdTime)
                    {
                        button.NumStars = 2;
                    }
                    else
                    {
                        button.NumStars = 1;
                    }
                }
                // Increments buttonCount and assigns the new value, so level numbers run from 1.
                button.LevelNo = buttonCount += 1;
				
				// Four columns (0-3) and five rows (0-4) make 20 buttons per page. A new page
				// starts only if levels remain: with 25 levels the 20th button opens page 2 for
				// the last five, and with exactly 20 no second page is made.
				if (++column > 3)
				{
					column = 0;
					if (++row > 4 && buttonCount < count)
					{
						pageIndex = pageIndex + 1;
						GameObject pg = new GameObject();
						pg.name = "Page " + (pageIndex + 1);
						pg.transform.parent = this.transform;
						pg.transform.localPosition = new Vector3(pageIndex*1000, 0, 0);
						pages.Add(pg);
						row = 0;

						nextButton.SetActive(true);
					}
				}
			}
			// The layout left pageIndex on the last page; this resets it to the first page, which
			// is the one shown.
			pageIndex = 0;
        }
    }

	public void OnButtonBack()
	{
		this.Return();
	}

	public void OnStartLevel(int level)
	{
        if (level >= 0 && level < GameCtrl.Instance.levels.list.Count)
        {
			List<LevelData> levels = GameCtrl.Instance.levels.list;
			// Locked levels are ignored; an unlocked one becomes GameCtrl.selectedLevel before the
			// shop menu opens.
			if (levels[level].isUnlocked)
			{
				GameCtrl.Instance.selectedLevel = level;
				this.Call(menuManager.shop);
			}
		}
	}
	
	private IEnumerator SlideToNextPage()
	{
		float timer = 0;
		float offset = 0;
		
		// Moves every page left at 1000 units per second until pageMovingTime elapses, summing the
		// distance moved in offset.
		while (timer < pageMovingTime)
		{
			foreach (GameObject go in pages)
				go.transform.Translate(Vector3.left*1000f*Time.deltaTime);
			
			timer += Time.deltaTime;
			offset += 1000f*Time.deltaTime;
			yield return null;
		}
		
		// Frame steps overshoot or undershoot 1000, so the surplus is moved back and the total
		// shift is exactly one page width. With frames adding up to 1.02 s, offset is 1020 and the
		// pages move back 20.
		offset -= 1000f;
		if (offset != 0)
		{
			foreach (GameObject go in pages)
				go.transform.Translate(Vector3.right*offset);
		}
		
		// NextPage already advanced pageIndex, so the next arrow stays hidden once the last page
		// is reached.
		nextButton.SetActive(pageIndex == pages.Count-1 ? false : true);
		previousButton.SetActive(true);
		pagesMoving = false;
	}
	
	private IEnumerator SlideToPreviousPage()
	{
		float timer = 0;
		float offset = 0;
		
		while (timer < pageMovingTime)
		{
			foreach (GameObject go in pages)
				go.transform.Translate(Vector3.right*1000f*Time.deltaTime);
			
			timer += Time.deltaTime;
			offset += 1000f*Time.deltaTime;
			yield return null;
		}
		
		// Same correction as in SlideToNextPage, in the opposite direction.
		offset -= 1000f;
		if (offset != 0)
		{
			foreach (GameObject go in pages)
				go.transform.Translate(Vector3.left*offset);
		}
		
		previousButton.SetActive(pageIndex == 0 ? false : true);
		nextButton.SetActive(true);
		pagesMoving = false;
	}
	
	public void NextPage()
	{
		// pagesMoving prevents overlapping slides; both arrows stay hidden until the coroutine
		// restores them.
		if (pageIndex < pages.Count-1 && !pagesMoving)
		{
			pageIndex = pageIndex + 1;
			pagesMoving = true;
			nextButton.SetActive(false);
			previousButton.SetActive(false);
			StartCoroutine(SlideToNextPage());
		}
	}
	
	public void PreviousPage()
	{
		if (pageIndex > 0 && !pagesMoving)
		{
			pageIndex = pageIndex - 1;
			pagesMoving = true;
			nextButton.SetActive(false);
			previousButton.SetActive(false);
			StartCoroutine(SlideToPreviousPage());
		}
	}
}
