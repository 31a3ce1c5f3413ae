/*
 * Shows the end-of-battle panel. Awake hides the three button containers, finds the child
 * experience bar, and destroys any portrait already placed under this object. It then fades the
 * panel in and grows the main container from scale 0 after 0.2 s. Initialize picks the win or lose
 * background and text from the player's rewards, spawns a new portrait and, for the local player,
 * starts the experience gain 1.3 s later. Callers then use ShowStars and the Initialize*Btn
 * methods; each button is shown, wired, placed left or right, and faded in 1.15 s after its setup
 * call.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using Battle;

public class BattleResultUI : CachedRectTransform
{
	[SerializeField] Transform _mainContainer;

	[SerializeField] GameObject _winContainer;
	[SerializeField] GameObject _loseContainer;

	[SerializeField] Text _winTextField;
	[SerializeField] Text _loseTextField;

	[SerializeField] RectTransform _nextButtonContainer;
	[SerializeField] RectTransform _menuButtonContainer;
	[SerializeField] RectTransform _restartButtonContainer;

	[SerializeField] GameObject[] _stars;

	private Vector2 LEFT_BTN_POS = new Vector2(-220, -280);
	private Vector2 RIGHT_BTN_POS = new Vector2(220, -280);	

	private ExpProgressBarUI _expProgressBar;

	private CanvasGroup _canvasGroup;

	/// <summary>
	/// Needs Awake to have run first, because it uses the experience bar found there. A null player
	/// or null rewards counts as a loss.
	/// </summary>
	public void Initialize(BattlePlayer player, bool isLocalPlayer)
	{
		bool isWin = false;
		if (player != null && player.rewards != null)
		{
			isWin = player.rewards.isWin;
		}
		SetActiveBack(isWin);
		if (isWin)
		{
			_winTextField.text = LanguageManager.GetText("victory_caps");
		}
		else
		{
			_loseTextField.text = LanguageManager.GetText("lose_caps");
		}

		if (player != null)
		{		
			PlayerPortretUI playerPortret = Instantiate(GameResource.Instance.prefabsCollection.playerPortretPrefab);
			playerPortret.cachedRectTransform.SetParent(_mainContainer, false);
			playerPortret.cachedRectTransform.anchoredPosition = new Vector2(0, -30);
			// The portrait goes to the end of the sibling list so it draws on top; the experience
			// bar is then moved after it so the bar draws over the portrait.
			playerPortret.cachedRectTransform.SetAsLastSibling();
			playerPortret.Initialize(player.portretID, LeagueWingsVisibleType.BOTH, player.multiplayerRating);

			_expProgressBar.cachedRectTransform.SetAsLastSibling();
			_expProgressBar.SetActive(true);
			_expProgressBar.SetLevel(player.level);
			if (isLocalPlayer && player.rewards != null)
			{
				_expProgressBar.SetVisibleExpBar(true);

				var playerManager = PlayerManager.Instance;
				float ratio = 1f;
				// At the maximum level the bar starts full; otherwise it starts at expAtStart over
				// the level-up amount, e.g. 300 / 1200 gives 0.25.
				if (player.level < PlayerManager.MAX_LEVEL)
				{
					ratio = (float) player.expAtStart / (float) playerManager.GetLevelUpExpirienceCount(player.level);
				}
				_expProgressBar.SetExpBarRatio(ratio);
				

				StartCoroutine(InitializeExpBarAfterDelay(player.level, player.expAtStart, player.rewards.bonusExp));	
			}		
		}

		// Stars start hidden so that ShowStars can reveal them one by one.
		for (int i = 0; i < _stars.Length; ++i)
		{
			if (_stars[i] != null)
			{
				_stars[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Reveals stars at 1.2, 1.7 and 2.2 s; a count above 3 still shows three, and 0 or less shows
	/// none.
	/// </summary>
	public void ShowStars(int starsCount)
	{
		if (starsCount > 0)
		{
			StartCoroutine(ShowStarAfterDelay(0, 1.2f));
		}
		if (starsCount > 1)
		{
			StartCoroutine(ShowStarAfterDelay(1, 1.7f));
		}
		if (starsCount > 2)
		{
			StartCoroutine(ShowStarAfterDelay(2, 2.2f));
		}
	}

	public void InitializeRestartBtn(int position, UnityAction action)
	{
		InitializeButton(_restartButtonContainer, position, action);
	}

	public void InitializeMenuBtn(int position, UnityAction action)
	{
		InitializeButton(_menuButtonContainer, position, action);
	}

	public void InitializeNextBtn(int position, UnityAction action)
	{
		InitializeButton(_nextButtonContainer, position, action);
	}

	private IEnumerator ShowStarAfterDelay(int starIndex, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Skips star indices the serialized array does not have, so an array shorter than three
		// does not throw.
		if (starIndex >= 0 && starIndex < _stars.Length)
		{
			_stars[starIndex].SetActive(true);
		}
	}

	private IEnumerator InitializeExpBarAfterDelay(int startLevel, int startExp, int bonusExp)
	{
		// Starts the exp animation 1.3 s after Initialize.
		yield return new WaitForSeconds(2f - 0.7f);
		_expProgressBar.InitializeAddExpAnimation(startLevel, startExp, bonusExp);
	}

	/// <summary>
	/// Position -1 places the container left and 1 places it right; any other value keeps its
	/// current anchored position. Each call adds another click listener.
	/// </summary>
	private void InitializeButton(RectTransform buttonRectContainer, int position, UnityAction action) {
		if (buttonRectContainer != null)
		{
			buttonRectContainer.gameObject.SetActive(true);
			Button btn = buttonRectContainer.GetComponentInChildren<Button>();
			if (btn != null)
			{
				btn.onClick.AddListener(action);
			}

			if (position == -1)
			{
				buttonRectContainer.anchoredPosition = LEFT_BTN_POS;
			}
			else if (position == 1)
			{
				buttonRectContainer.anchoredPosition = RIGHT_BTN_POS;
			}
		}

		if (buttonRectContainer != null)
		{
			// The button starts invisible and fades in 1.15 s after this call.
			CanvasGroup cg = buttonRectContainer.gameObject.AddComponent<CanvasGroup>();
			if (cg != null)
			{
				cg.alpha = 0;
				StartCoroutine(WaitAndIncreaceAlpha(2.5f - 1.35f, cg));
			}
		}
	}

	private void SetActiveBack(bool isWin)
	{
		_winContainer.SetActive(isWin);
		_loseContainer.SetActive(!isWin);
	}

	/// <summary>
	/// Hides the buttons until the matching Initialize*Btn call turns them on.
	/// </summary>
	void Awake()
	{
		if (_restartButtonContainer != null)
		{
			_restartButtonContainer.gameObject.SetActive(false);
		}
		if (_nextButtonContainer != null)
		{
			_nextButtonContainer.gameObject.SetActive(false);
		}
		if (_menuButtonContainer != null)
		{
			_menuButtonContainer.gameObject.SetActive(false);
		}

		_expProgressBar = GetComponentInChildren<ExpProgressBarUI>();
		// Removes the portrait found under this object, so the one Initialize creates stands in
		// its place.
		PlayerPortretUI diffPortret = gameObject.GetComponentInChildren<PlayerPortretUI>();
		if (diffPortret != null)
		{
			Destroy(diffPortret.gameObject);
		}

		_canvasGroup = GetComponent<CanvasGroup>();
		if (_canvasGroup != null)
		{
			_canvasGroup.alpha = 0;
			StartCoroutine(WaitAndIncreaceAlpha(0.2f, _canvasGroup));
		}
		StartCoroutine(WaitAndIncreaceScale(0.2f));
	}

	/// <summary>
	/// Adds 3 alpha per second after the wait, so a fade from 0 takes about a third of a second.
	/// </summary>
	private IEnumerator WaitAndIncreaceAlpha(float waitTime, CanvasGroup canvasGroup)
	{
		yield return new WaitForSeconds(waitTime);
		while (canvasGroup.alpha < 1f)
		{
			canvasGroup.alpha += 3f * Time.deltaTime;
			yield return 0;
		}
	}

	/// <summary>
	/// Eases out: each frame adds 5 × (1 − scale) × deltaTime, so the growth slows near full size;
	/// at 60 fps the first frame moves from 0 to about 0.083.
	/// </summary>
	private IEnumerator WaitAndIncreaceScale(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		float mainContainerScale = 0f;
		while (mainContainerScale < 1f)
		{
			float scaleSpeed = 1f - mainContainerScale;
			mainContainerScale = Mathf.Clamp01(mainContainerScale + 5f * scaleSpeed * Time.deltaTime);
			_mainContainer.localScale = new Vector2(mainContainerScale, mainContainerScale);
			yield return 0;
		}
	}
}
