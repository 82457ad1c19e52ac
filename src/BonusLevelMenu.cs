using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Ralvirel;

/// <summary>
/// Bonus round controller: spawns pooled fruit and malus objects, tracks score, streak and fever,
/// and at time-out rates stars, grants gems and saves the best score.
/// </summary>
public class BonusLevelMenu : Menu {
	// Script Configuration
	public float levelTime = 30; // duration of the level without pause, in seconds
	public int twoStarScore = 400; // score that has to be reach to get 2 stars
	public int threeStarScore = 800; // score that has to be reach to get 3 stars
	public float fruitFrequency = 0.3f; // how long until we spawn a new fruit
	public float fruitSpeed = 500; // speed of the fruits
	public float malusFrequency = 10; // the percent chance that the object spawned will be a malus
	public float spreadDistance = 30; // the maximum left and right move distance of the spawner
	public int feverCount = 150; // number of (fruits - missed fruits) needed to reach fever mode
	public int feverPerFruit = 3; // fever point gained for each fruit caught
	public int feverPerMissingFruit = 2; // fever point lost for each miss fruit
	public int feverPerMalus = 10; // fever point lost for each malus collected
	public float feverDuration = 10; // the duration of the fever mode
	public float feverFruitSeconds = 0.2f; // number of seconds to added or removed from main timer for each fruit caught/miss respectively
	public float feverFruitMissingSeconds = 1f; // number of seconds to added or removed from main timer for each fruit caught/miss respectively

	[SerializeField]
	private float collectibleSpeedFeverIncrease; // How much faster the collectibles fall during fever mode.
	[SerializeField]
	private int poolNumberPerObject = 10; // number of each different object type to keep in a pool for reuse
	[SerializeField]
	private int streakBonusRate = 20; // every X streaks, we add the bonus

	// var with can change according to the level
	public Vector3 collectiblesSpeed;

	// Game Objects to assign in the inspector
	public static BonusLevelMenu Instance;
	public BunnyBonus bunny;
	[SerializeField]
	private float bunnyMinX;
	[SerializeField]
	private float bunnyMaxX;
	[SerializeField]
	private GameObject levelEndMessage;
	[SerializeField]
	private GameObject pauseButton;
	[SerializeField]
	private GameObject pauseMessage;
	[SerializeField]
	private GameObject comingSoonMessage;
	[SerializeField]
	private tk2dSprite[] stars;
	[SerializeField]
	private tk2dTextMesh endLevelScore;
	[SerializeField]
	private tk2dTextMesh endLevelBestScore;
	[SerializeField]
	private GameObject newRecordSprite;
	[SerializeField]
	private int fruitScore;
	[SerializeField]
	private tk2dTextMesh scoreText;
	[SerializeField]
	private tk2dTextMesh timerText;
	[SerializeField]
	private tk2dTextMesh counter;
	[SerializeField]
	private Transform spawner; // where the object spawned fall from
	[SerializeField]
	private tk2dTextMesh streakText;
	[SerializeField]
	private GameObject[] goodObjects; // array of the bonus objects to catch
	[SerializeField]
	private GameObject[] feverFruits; // array of the bonus objects to catch during fever
	[SerializeField]
	private GameObject malusPrefab; // malus object to avoid
	[SerializeField]
	private float scoreSpeed;
	[SerializeField]
	private tk2dTextMesh collectRate; // text to display catch/miss up
	[SerializeField]
	private tk2dUIProgressBar feverBar; // the progress bar to display how much fever remain
	[SerializeField]
	private Transform bunnyBar; // triangle moving on the bar to show the bunny position
	[SerializeField]
	private GameObject feverText;
	[SerializeField]
	private tk2dSprite background; // background of the bonus level
	[SerializeField]
	private Camera bonusCamera;
	[SerializeField]
	private Transform chubbyStars; // get the background chubby stars
	[SerializeField]
	private Vector3 chubbyStarsStart;
	[SerializeField]
	private Vector3 chubbyStarsEnd;
	[SerializeField]
	private float chubbyStarsDuration;
	[SerializeField]
	private GameObject malusParticles; // particles to display when we catch a malus (smoke cloud)
	[SerializeField]
	private tk2dSprite flashScreen;
	[SerializeField]
	private BonusCollectTextAnimator scoreHit; // animator of text to display points when we catch fruits
	[SerializeField]
	private GameObject earnedGemsText;
	[SerializeField]
	private tk2dTextMesh nextStarScoreLabel;
	[SerializeField]
	private tk2dTextMesh nextStarScore;
	[SerializeField]
	private ParticleSystem nextStarPS; // confetti to display when we get to the next star
	[SerializeField]
	private tk2dTextMesh streakBonusText;

	// Game data
	private int score; // total score of the level
	private int streak; // number of caught fruits in a row . reset when a malus is caugt or a fruit is missed
	private float fever; // when this amout is reached, fever mode activated
	private float feverTimer; // duration of the fever
	private int streakBonus;
	[SerializeField]
	private Color animateTimerTextTo; // color that we will animate the timer text when fever mode is activated

	// state vars
	internal bool bonusLevelPlaying; // are we in the bonus screen or not
	internal bool bonusLevelPause; // is the bonus level paused or not

	// references to script attached to gameobjects
	private Animator streakAnim;
	private GameObject[] goodObjectsPool;
	private GameObject[] feverFruitsPool;
	private GameObject malus;
	private Rect screenRect;
	private Vector3 lastMousePos; // to asjust destination when player stop touching the screen					
	private bool scoreIsIncreasing; // to run the increase score coroutine once only
	private int numberCollected; // number of fruits caught
	private int numberMissed; // number of fruits missed
	private bool feverOn;
	private BonusCollectTextAnimator[] scoreHitPool;
	private GameObject malusParticleSystem;
	private Animator streakBonusAnim;
	private Vector3 initialCollectibleSpeed;
	private int currentScoreTextValue; // keep the current value displayed on the screen to increase the score display
	private GameObject generatedObjectsParent; // empty game object to store the generated object in the inspector (better organization)
	private float currentTime;

	/// <summary>
	/// The setter only animates the next-star label when a threshold is crossed upward, so a single
	/// jump from below twoStarScore to above threeStarScore shows only the two-star step.
	/// </summary>
	public int Score {
		get {
			return score;
		}
		set {
			// handle the star and confetti when we get to a higher star
			if (score < twoStarScore && value >= twoStarScore) {
				nextStarPS.Play();
				nextStarScore.text = threeStarScore.ToString();
			} else if (score < threeStarScore && value >= threeStarScore) {
				nextStarPS.Play();
				nextStarScore.text = "WELL DONE!";
			}
			// The field is written before IncreaseScore starts, because the coroutine counts the
			// display up towards the new Score.
			score = value;
			// run the score increase coroutine if not already running
			if (!scoreIsIncreasing) {
				StartCoroutine("IncreaseScore");
			}
		}
	}

	public int Streak {
		get {
			return streak;
		}
		set {
			// if we go back to no streak, we either caught a malus or missed a fruit
			if (value == 0 && streak > 0) {
				ShowScoreHit("STREAK BROKEN!", Color.red);
				StreakBonus = 0;
				// During fever, breaking the streak ends fever at once through the FeverTimer
				// setter.
				if (feverOn) {
					FeverTimer = 0;
				}
			} else {
				// With streakBonusRate 20, the bonus grows at streaks 20, 40, 60 and so on, adding
				// one point to every later catch.
				if (value > 0 && value % streakBonusRate == 0) {
					StreakBonus++;
				}
			}
			streak = value;
			streakText.text = streak.ToString();
			// letter animation. Used to increase the letter size while they fall. the return to their original size after a delay
			if (!streakAnim.GetCurrentAnimatorStateInfo(0).IsTag("0")) {
				streakAnim.SetTrigger("Play");
			}
		}
	}

	/// <summary>
	/// Fever is clamped to 0..feverCount and drives the bar. With feverCount 150 and fever 75, the
	/// bar is at 0.5 and the marker at x 150.
	/// </summary>
	public float Fever {
		get {
			return fever;
		}
		set {
			fever = value;
			fever = Mathf.Clamp(fever, 0, feverCount);
			feverBar.Value = fever / feverCount;
			Vector3 temp = bunnyBar.localPosition;
			temp.x = feverBar.Value * 300f; // we assume that the progress bar length is 300
			bunnyBar.localPosition = temp;
			// if bar is full, fever active
			if (fever == feverCount) {
				feverOn = true;
				feverText.SetActive(true);
				feverTimer = feverDuration;
				StartCoroutine("ChangeBackground"); // to change to the fever background
				StartCoroutine("AnimateTimerTextTo");
			}
		}
	}

	/// <summary>
	/// Clamped to 0..feverDuration; the bar then shows the remaining fever time instead of the
	/// fever points.
	/// </summary>
	public float FeverTimer {
		get {
			return feverTimer;
		}
		set {
			feverTimer = value;
			feverTimer = Mathf.Clamp(feverTimer, 0, feverDuration);
			feverBar.Value = feverTimer / feverDuration;
			Vector3 temp = bunnyBar.localPosition;
			temp.x = feverBar.Value * 300f; // we assume that the progress bar length is 300
			bunnyBar.localPosition = temp;
			// if when the timer reach 0, we go back to normal mode
			if (feverTimer == 0) {
				feverOn = false;
				feverText.SetActive(false);
				Fever = 0;
				feverTimer = 0;
				StopCoroutine("AnimateTimerTextTo");
				StopCoroutine("AnimateTimerTextBack");
				collectiblesSpeed = initialCollectibleSpeed;
				timerText.color = Color.white;
				StartCoroutine("ChangeBackground");
			}
		}
	}

	public int StreakBonus {
		get {
			return streakBonus;
		}
		// A reset to 0 only updates the text, so the pop animation plays only for a gain.
		private set {
			streakBonus = value;
			streakBonusText.text = value.ToString();
			if (value > 0) {
				streakBonusAnim.SetTrigger("Play");
			}
		}
	}

	/// <summary>
	/// Level values from BonusLevelVariables override the inspector defaults, so they must be
	/// copied before the pools are built with fruitSpeed.
	/// </summary>
	protected override void OnEnable() {
		base.OnEnable();
		// get the properties from the level
		if (BonusLevelVariables.Instance) {
			levelTime = BonusLevelVariables.Instance.levelTime;
			twoStarScore = BonusLevelVariables.Instance.twoStarScore;
			threeStarScore = BonusLevelVariables.Instance.threeStarScore;
			fruitFrequency = BonusLevelVariables.Instance.fruitFrequency;
			fruitSpeed = BonusLevelVariables.Instance.fruitSpeed;
			malusFrequency = BonusLevelVariables.Instance.malusFrequency;
			spreadDistance = BonusLevelVariables.Instance.spreadDistance;
			feverCount = BonusLevelVariables.Instance.feverCount;
			feverPerFruit = BonusLevelVariables.Instance.feverPerFruit;
			feverPerMissingFruit = BonusLevelVariables.Instance.feverPerMissingFruit;
			feverPerMalus = BonusLevelVariables.Instance.feverPerMalus;
			feverDuration = BonusLevelVariables.Instance.feverDuration;
			feverFruitSeconds = BonusLevelVariables.Instance.feverFruitSeconds;
			feverFruitMissingSeconds = BonusLevelVariables.Instance.feverFruitMissingSeconds;
		}
		Instance = this;
		screenRect = new Rect(0, 0, Screen.width, Screen.height);
		generatedObjectsParent = new GameObject();
		generatedObjectsParent.name = "Generated Objects for Bonus game";
		// initialize pools
		goodObjectsPool = new GameObject[goodObjects.Length * poolNumberPerObject];
		feverFruitsPool = new GameObject[feverFruits.Length * poolNumberPerObject];
		int j = 0;
		for (int i = 0; i < goodObjects.Length; i++) {
			for (int k = 0; k < poolNumberPerObject; k++) {
				goodObjectsPool[j] = Instantiate(goodObjects[i]) as GameObject;
				goodObjectsPool[j].SetActive(false);
				goodObjectsPool[j].GetComponent<BonusCollectible>().speed = new Vector3(0, -fruitSpeed);
				goodObjectsPool[j].transform.parent = generatedObjectsParent.transform;
				j++;
			}
		}
		j = 0;
		for (int i = 0; i < feverFruits.Length; i++) {
			for (int k = 0; k < poolNumberPerObject; k++) {
				feverFruitsPool[j] = Instantiate(feverFruits[i]) as GameObject;
				feverFruitsPool[j].SetActive(false);
				feverFruitsPool[j].GetComponent<BonusCollectible>().speed = new Vector3(0, -fruitSpeed);
				feverFruitsPool[j].transform.parent = generatedObjectsParent.transform;
				j++;
			}
		}
		// randomize the fruits order by using a random generated list
		List<GameObject> fruits = new List<GameObject>(goodObjectsPool);
		List<GameObject> newFruits = new List<GameObject>();
		for (int i = 0; i < goodObjectsPool.Length; i++) {
			int randomIndex = Random.Range(0, fruits.Count);
			newFruits.Add(fruits[randomIndex]);
			fruits.Remove(fruits[randomIndex]);
		}
		goodObjectsPool = newFruits.ToArray();
		fruits = new List<GameObject>(feverFruitsPool);
		newFruits = new List<GameObject>();
		for (int i = 0; i < feverFruitsPool.Length; i++) {
			int randomIndex = Random.Range(0, fruits.Count);
			newFruits.Add(fruits[randomIndex]);
			fruits.Remove(fruits[randomIndex]);
		}
		feverFruitsPool = newFruits.ToArray();

		malus = Instantiate(malusPrefab) as GameObject;
		malus.GetComponent<BonusCollectible>().speed = new Vector3(0, -fruitSpeed);
		malus.transform.parent = generatedObjectsParent.transform;
		malus.SetActive(false);

		// Five score popups at most; ShowScoreHit drops a message when all of them are busy.
		scoreHitPool = new BonusCollectTextAnimator[5];
		for (int i = 0; i < scoreHitPool.Length; i++) {
			scoreHitPool[i] = Instantiate(scoreHit, scoreHit.transform.position, Quaternion.identity) as BonusCollectTextAnimator;
			scoreHitPool[i].transform.parent = generatedObjectsParent.transform;
		}

		pauseMessage.SetActive(false);
		streakAnim = streakText.GetComponent<Animator>();
		streakBonusAnim = streakBonusText.GetComponent<Animator>();
		// The inspector speed is kept here so fever speed-ups can be undone.
		initialCollectibleSpeed = collectiblesSpeed;

		// OnStart runs after the pools and animators exist, because it uses streakText and bunny
		// and starts the countdown.
		OnStart();
	}

	private void Update() {
		// handle pause and resume when pressing the escape key
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (!bonusLevelPause) {
				Pause();
			} else {
				Resume();
			}
		}
	}

	/// <summary>
	/// Shows 3, 2, 1 for about one second each, growing the text, and then starts spawning and the
	/// level timer together.
	/// </summary>
	private IEnumerator CountDown() {
		counter.scale = Vector3.one;
		// animate counter
		counter.gameObject.SetActive(true);
		counter.text = "3";
		float timer = 0;
		while (timer < 1) {
			yield return null;
			counter.scale = new Vector3(counter.scale.x + 5 * Time.deltaTime, counter.scale.y + 5 * Time.deltaTime, 1);
			timer += Time.deltaTime;
		}
		counter.scale = Vector3.one;

		counter.text = "2";
		timer = 0;
		while (timer < 1) {
			yield return null;
			counter.scale = new Vector3(counter.scale.x + 5 * Time.deltaTime, counter.scale.y + 5 * Time.deltaTime, 1);
			timer += Time.deltaTime;
		}
		counter.scale = Vector3.one;
		counter.text = "1";
		timer = 0;
		while (timer < 1) {
			yield return null;
			counter.scale = new Vector3(counter.scale.x + 5 * Time.deltaTime, counter.scale.y + 5 * Time.deltaTime, 1);
			timer += Time.deltaTime;
		}
		counter.gameObject.SetActive(false);
		StartCoroutine("StartBonusGame");
		StartCoroutine("SetLevelTime");
	}

	/// <summary>
	/// Runs once every fruitFrequency seconds while the level plays. It only spawns when not
	/// paused, but it keeps looping during a pause.
	/// </summary>
	private IEnumerator StartBonusGame() {
		bonusLevelPlaying = true;
		bonusLevelPause = false;
		int random;
		int nextGoodObjectPool = 0;
		int nextFeverFruitPool = 0;
		int direction = 1; // to move the spawner from left to right. pick this direction randomly over time
		int directionCounter = 0; // how many fruits since last direction change
		int sameDirectionCounter = 0; // how many time we kept the same direction to reverse it
		while (bonusLevelPlaying) {
			if (!bonusLevelPause) {
				// change direction 
				directionCounter++;
				// After every fourth spawn the spawner may pick a new direction.
				if (directionCounter > 3) {
					// change the direction of the spawner
					int newDirection = (Random.Range(0f, 1f) > 0.5f ? 1 : -1);
					// handle the case where a new direction is the same as the current one more than 2 times
					if (direction == newDirection) {
						sameDirectionCounter++;
					}
					// Once the same direction has come twice, the pick is flipped and the counter
					// cleared.
					if (sameDirectionCounter >= 2) {
						sameDirectionCounter = 0;
						newDirection = -newDirection;
					}
					direction = newDirection;
					directionCounter = 0;
				}
				// random move in left or the right
				Vector3 pos = spawner.position;
				// At a clamped edge the direction turns back so the spawner does not stick there.
				if (pos.x == -450 || pos.x == 450) {
					direction = -direction;
				}
				pos.x = Mathf.Clamp(pos.x + direction * spreadDistance, -450, 450);
				spawner.position = pos;
				// spawn new bad or good object : chances are defined by malusFrequency
				random = Random.Range(0, 100);
				// Random.Range(0, 100) gives 0..99, so malusFrequency 10 gives 11 of 100 values.
				// Only one malus exists; while it is active, a fruit spawns instead.
				if ((random <= malusFrequency) && (!malus.activeSelf)) {
					malus.transform.position = spawner.transform.position;
					malus.SetActive(true);
				} else {
					GameObject fruitToSpawn = null;
					if (!feverOn) {
						// The index wraps round, so pooled objects are reused in their shuffled
						// order.
						if (nextGoodObjectPool == goodObjectsPool.Length) {
							nextGoodObjectPool = 0;
						}
						fruitToSpawn = goodObjectsPool[nextGoodObjectPool++];
					} else {
						if (nextFeverFruitPool == feverFruitsPool.Length) {
							nextFeverFruitPool = 0;
						}
						fruitToSpawn = feverFruitsPool[nextFeverFruitPool++];
						// Every fever spawn makes collectiblesSpeed faster; the value is restored
						// when fever ends or the level restarts.
						collectiblesSpeed.y -= collectibleSpeedFeverIncrease;
					}
					fruitToSpawn.transform.position = spawner.transform.position;
					fruitToSpawn.SetActive(true);
				}
			}
			yield return new WaitForSeconds(fruitFrequency);
		}
	}

	/// <summary>
	/// Counts down once per second, and the count freezes during fever. The loop ends once
	/// currentTime drops below 0, so levelTime 30 runs about 31 seconds.
	/// </summary>
	private IEnumerator SetLevelTime() {
		currentTime = levelTime;
		// decrease the timer according to the level length
		while (currentTime >= 0) {
			yield return new WaitForSeconds(1);
			if (!feverOn) {
				timerText.text = "Time Left: " + (currentTime -= 1);
			}
		}
		timerText.text = "Out Of Time!";
		for (int i = 0; i < goodObjectsPool.Length; i++) {
			goodObjectsPool[i].SetActive(false);
		}
		for (int i = 0; i < feverFruitsPool.Length; i++) {
			feverFruitsPool[i].SetActive(false);
		}
		malus.SetActive(false);
		// IncreaseScore is stopped and the final Score is written at once, so the display ends
		// exact.
		StopCoroutine("IncreaseScore");
		endLevelScore.text = "Score: " + Score;
		scoreText.text = Score.ToString();
		bonusLevelPlaying = false;
		pauseButton.SetActive(false);
		bunny.gameObject.SetActive(false);
		levelEndMessage.SetActive(true);
		// get number of stars
		if (Score > 0) {
			stars[0].SetSprite("star1");
		} else {
			stars[0].SetSprite("star0");
		}
		if (Score >= twoStarScore) {
			stars[1].SetSprite("star1");
		} else {
			stars[1].SetSprite("star0");
		}
		if (Score >= threeStarScore) {
			stars[2].SetSprite("star1");
		} else {
			stars[2].SetSprite("star0");
		}

		comingSoonMessage.SetActive(false);

		// save the bonus level score in user backup
		int bonusLevelIndex = GameCtrl.Instance.selectedBonusLevel;
		int bestUserScore = 0;
		// A level with no saved entry counts as a best score of 0.
		if (GameCtrl.Instance.bonusLevelScores.Count > bonusLevelIndex) {
			bestUserScore = GameCtrl.Instance.bonusLevelScores[bonusLevelIndex];
		}
		// deal with the reward system. Credit more gems to the player
		int earnedGems = 0;
		// Each milestone pays 10 gems only the first time it beats the stored best. A first 3-star
		// run pays 30.
		if (Score > 0 && bestUserScore == 0) {
			earnedGems += 10; // first time playing, 10 gems
		}
		if (Score >= twoStarScore && bestUserScore < twoStarScore) {
			earnedGems += 10; // first time achieving 2 stars, 10 gems
		}
		if (Score >= threeStarScore && bestUserScore < threeStarScore) {
			earnedGems += 10; // first time achieving 3 stars, 10 gems
		}
		SaveData saveData = GameCtrl.Instance.GetComponent<SaveData>();
		// Once 3 stars are stored, no further gems are given.
		if (bestUserScore >= threeStarScore) {
			earnedGemsText.GetComponentInChildren<tk2dTextMesh>().text = "No more gems for this level";
			earnedGemsText.transform.FindChild("Gem").gameObject.SetActive(false);
		} else if (earnedGems > 0) {
			GameCtrl.Instance.Gems += earnedGems;
			earnedGemsText.transform.FindChild("Gem").gameObject.SetActive(true);
			tk2dTextMesh earnedGemsTextMesh = earnedGemsText.GetComponentInChildren<tk2dTextMesh>();
			if (bestUserScore == 0) {
				earnedGemsTextMesh.text = "You earned         " + earnedGems + " Gems";
				if (GameCtrl.Instance.EverLoggedIn) {
					earnedGemsTextMesh.text += " And your referrer got " + (earnedGems / 2);
				}
				// Referral rewards are half the gems, rounded down, and are credited only on the
				// first scoring run of a level.
				saveData.SponsorRewards += earnedGems / 2;
			} else {
				earnedGemsTextMesh.text = "You earned         " + earnedGems + " Gems";
			}
		} else { // just display the message for levels already won
			earnedGemsText.GetComponentInChildren<tk2dTextMesh>().text = "Earn 3 stars to get a reward!";
			earnedGemsText.transform.FindChild("Gem").gameObject.SetActive(false);
		}
		// The stored value only rises. For a new level the score is appended, which assumes the
		// index equals the list count.
		if (GameCtrl.Instance.bonusLevelScores.Count > bonusLevelIndex) {
			GameCtrl.Instance.bonusLevelScores[bonusLevelIndex] = Score > bestUserScore ? Score : bestUserScore;
		} else {
			GameCtrl.Instance.bonusLevelScores.Add(Score);
		}

		// display the best score of the level played
		bestUserScore = Score > bestUserScore ? score : bestUserScore;
		endLevelBestScore.text = "Best: " + bestUserScore.ToString();
		GameCtrl.Instance.SaveGame();
	}

	/// <summary>
	/// Starts from the number shown on screen. Each step adds 1 plus scoreSpeed times the remaining
	/// gap. With scoreSpeed 0.1 and a gap of 50, the step is 6.
	/// </summary>
	private IEnumerator IncreaseScore() {
		currentScoreTextValue = int.Parse(scoreText.text);
		scoreIsIncreasing = true;
		while (currentScoreTextValue < Score) {
			currentScoreTextValue += 1 + (int)((Score - currentScoreTextValue) * scoreSpeed);
			scoreText.text = currentScoreTextValue.ToString();
			yield return new WaitForSeconds(scoreSpeed);
		}
		// Steps can go past Score, so the text is snapped back to it.
		if (currentScoreTextValue > Score) {
			scoreText.text = Score.ToString();
		}
		scoreIsIncreasing = false;
	}

	public void GoodObjectCollected() {
		Streak++;
		// The streak goes up before the points are added, so a catch that hits a multiple of
		// streakBonusRate already gets the higher bonus.
		Score += fruitScore + StreakBonus;
		if (!feverOn) {
			Fever += feverPerFruit;
		}
		ShowScoreHit((fruitScore + StreakBonus).ToString(), Color.green);
		numberCollected++;
		UpdateCollectRate();
	}

	public void MalusCollected(Vector3 pos) {
		Streak = 0;
		StartCoroutine("FlashScreen");
		pos.z = -3.1f;
		malusParticleSystem = Instantiate(malusParticles, pos, Quaternion.identity) as GameObject;
		if (!feverOn) {
			Fever -= feverPerMalus;
		}
	}

	private IEnumerator FlashScreen() {
		flashScreen.gameObject.SetActive(true);
		// Each half of the flash lasts 0.35 s. Lerp clamps to exactly 1 and 0, so both loops end.
		float duration = 350f / 1000f;
		float startTime = Time.time;
		// flash quickly from trnasparent to red
		while (flashScreen.color.a != 1) {
			Color temp = flashScreen.color;
			temp.a = Mathf.Lerp(0, 1, (Time.time - startTime) / duration);
			flashScreen.color = temp;
			yield return null;
		}
		startTime = Time.time;
		// flash from red to transparent
		while (flashScreen.color.a != 0) {
			Color temp = flashScreen.color;
			temp.a = Mathf.Lerp(1, 0, (Time.time - startTime) / duration);
			flashScreen.color = temp;
			yield return null;
		}
		flashScreen.gameObject.SetActive(false);
	}

	public void GoodObjectMissed() {
		numberMissed++;
		// During fever, a missed normal fruit costs neither the streak nor fever.
		if (!feverOn) {
			Streak = 0;
			Fever -= feverPerMissingFruit;
		}
		UpdateCollectRate();
	}

	public void FeverFruitCollected() {
		// Fever fruit scores three times fruitScore plus the streak bonus, and does not add fever.
		Score += fruitScore * 3 + StreakBonus;
		Streak++;
		ShowScoreHit((fruitScore * 3 + StreakBonus).ToString(), Color.green);
		numberCollected++;
		UpdateCollectRate();
	}

	public void FeverFruitMissed() {
		Streak = 0;
		numberMissed++;
		UpdateCollectRate();
	}

	private void UpdateCollectRate() {
		// Integer percentage, rounded down. Every caller increments one counter first, so the
		// divisor is never zero.
		collectRate.text = ((numberCollected * 100) / (numberCollected + numberMissed)).ToString() + "%";
	}

	/// <summary>
	/// Handle the background change with this animation : the chubby stars move across the screen, then the background sprite is switched
	/// </summary>
	private IEnumerator ChangeBackground() {
		float startingTime = Time.time;
		// This waits until Lerp reaches chubbyStarsEnd exactly, which happens once the elapsed
		// time passes chubbyStarsDuration. The sprite is swapped only after the stars have crossed
		// the screen.
		while (chubbyStars.position != chubbyStarsEnd) {
			chubbyStars.position = Vector3.Lerp(chubbyStarsStart, chubbyStarsEnd, (Time.time - startingTime) / chubbyStarsDuration);
			yield return null;
		}
		// move chubby stars to right before bringing then back to its origin position
		chubbyStars.Translate(Vector3.right * 3000);
		yield return null;
		chubbyStars.position = chubbyStarsStart;
		// The sprite is chosen from feverOn at the end of the animation, not when it started.
		if (feverOn) {
			background.SetSprite("bonusLevelBGFever");
		} else {
			background.SetSprite("bonusLevelBG");
		}
	}

	private void ShowScoreHit(string text , Color color) {
		BonusCollectTextAnimator readyObject = null;
		// The first inactive popup is taken; if none is free, the text is not shown.
		for (int i = 0; i < scoreHitPool.Length && !readyObject; i++) {
			if (!scoreHitPool[i].isActiveAndEnabled) {
				readyObject = scoreHitPool[i];
			}
		}
		if (readyObject) {
			readyObject.transform.position = scoreHit.transform.position;
			readyObject.text.text = text;
			readyObject.color = color;
			readyObject.gameObject.SetActive(true);
		}
	}

	private void ClearBonusScene() {
		levelEndMessage.SetActive(false);
		StopBonusGameCoroutines();
		Time.timeScale = 1;
		// Destroying the parent also removes every pooled fruit, the malus and the popups.
		// OnEnable rebuilds them.
		Destroy(generatedObjectsParent);
		Destroy(malusParticleSystem);
		collectiblesSpeed = initialCollectibleSpeed;
	}

	private IEnumerator AnimateTimerTextTo() {
		float startingTime = Time.time;
		// AnimateTimerTextTo and AnimateTimerTextBack start each other, pulsing every 0.5 s until
		// fever end stops both.
		while (timerText.color != animateTimerTextTo) {
			timerText.color = Color.Lerp(Color.white, animateTimerTextTo, (Time.time - startingTime) / .5f);
			yield return null;
		}
		StartCoroutine("AnimateTimerTextBack");
	}

	private IEnumerator AnimateTimerTextBack() {
		float startingTime = Time.time;
		while (timerText.color != Color.white) {
			timerText.color = Color.Lerp(animateTimerTextTo, Color.white, (Time.time - startingTime) / .5f);
			yield return null;
		}
		StartCoroutine("AnimateTimerTextTo");
	}

	// set all the vars and gameobject the the initial state before all the coroutines
	private void OnStart() {
		Time.timeScale = 1;
		timerText.color = Color.white;
		timerText.text = "Time Left: " + levelTime;
		collectiblesSpeed = initialCollectibleSpeed;
		Destroy(malusParticleSystem);
		score = 0;
		scoreText.text = "0";
		streak = 0;
		streakText.text = "0";
		streakText.transform.localScale = Vector3.one;
		streakBonus = 0;
		streakBonusText.text = "0";
		streakBonusText.transform.localScale = Vector3.one;
		numberMissed = 0;
		numberCollected = 0;
		collectRate.text = "0%";
		Fever = 0;
		feverOn = false;
		feverText.SetActive(false);
		scoreIsIncreasing = false;
		currentScoreTextValue = 0;
		background.SetSprite("bonusLevelBG");
		chubbyStars.position = chubbyStarsStart;
		flashScreen.gameObject.SetActive(false);
		bunny.Reset();
		lastMousePos = Vector3.zero;
		bunny.gameObject.SetActive(true);
		levelEndMessage.SetActive(false);
		pauseMessage.SetActive(false);
		pauseButton.SetActive(true);
		nextStarScoreLabel.text = "NEXT STAR";
		nextStarScore.text = twoStarScore.ToString();
		// Leftover coroutines are stopped before the countdown begins a new round.
		StopBonusGameCoroutines();
		StartCoroutine("CountDown");
	}

	private void Pause() {
		bonusLevelPause = true;
		// A time scale of 0 freezes WaitForSeconds, the countdown and the fall timing until
		// Resume.
		Time.timeScale = 0;
		pauseButton.SetActive(false);
		pauseMessage.SetActive(true);
	}

	private void Resume() {
		bonusLevelPause = false;
		Time.timeScale = 1;
		pauseButton.SetActive(true);
		pauseMessage.SetActive(false);
	}

	private void OnMouseDrag() {
		if (screenRect.Contains(Input.mousePosition)) {
			RaycastHit hit;
			Ray ray = bonusCamera.ScreenPointToRay(Input.mousePosition);
			// The return value is ignored, so if the ray hits nothing, hit.point is zero and the
			// bunny heads to x 0 within its clamp.
			Physics.Raycast(ray, out hit);
			Vector3 destination = new Vector3(hit.point.x, bunny.transform.position.y, bunny.transform.position.z);
			destination.x = Mathf.Clamp(destination.x, bunnyMinX, bunnyMaxX);
			bunny.Destination = destination;
			lastMousePos = hit.point;
		}
	}

	// called by back button from the end of bonus level
	private void OnBack() {
		ClearBonusScene();
		Return();
	}

	private void OnNextLevel() {
		// Next is offered only while selectedLevel plus one stays within numberOfMadeLevels.
		// Otherwise the coming-soon message is shown.
		if (GameCtrl.Instance.selectedLevel + 1 <= GameCtrl.Instance.numberOfMadeLevels) {
			ClearBonusScene();
			GameCtrl.Instance.NextLevel(GameCtrl.Instance.selectedLevel);
			SwitchTo(menuManager.main);
			Call(menuManager.shop);
		} else {
			comingSoonMessage.SetActive(true);
		}
	}

	private void OnCloseComingSoon() {
		comingSoonMessage.SetActive(false);
	}

	private void OnMap() {
		ClearBonusScene();
		SwitchTo(menuManager.main);
		Call(menuManager.chooseLevel);
	}

	private void StopBonusGameCoroutines() {
		StopCoroutine("CountDown");
		StopCoroutine("StartBonusGame");
		StopCoroutine("SetLevelTime");
		StopCoroutine("IncreaseScore");
		StopCoroutine("FlashScreen");
		StopCoroutine("ChangeBackground");
		StopCoroutine("AnimateTimerTextTo");
		StopCoroutine("AnimateTimerTextBack");
	}
}
