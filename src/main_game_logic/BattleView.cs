/*
 * Runs the battle screen HUD: player portrait panels, attack-ratio and time-scale buttons,
 * tower-defence counters, the power bar, the pause and fog overlays, and the skill tree preview
 * and result windows, all parented under the scene object named Canvas. Awake resets the widgets,
 * restores the saved attack ratio and wires the button listeners. Battle code then calls the
 * public methods to show, fill and hide parts as the battle goes on. Each frame, Update re-lays
 * out the containers and camera when the screen size changes, and maps the number keys 1 to 4 to
 * attack-ratio buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle.Runes;
using Battle.Controller;

using Battle;

public class BattleView : CachedRectTransform
{
	public const float FOGGING_DEFAULT_ALPHA = 0.8f;
	public const int DEFAULT_SCREEN_WIDTH = 1920;
	public const int DEFAULT_SCREEN_HEIGHT = 1080;
	public const int MIN_SCREEN_WIDTH = 1720;
	public const float DEFAULT_SCREEN_RATIO = 1920f / 1080f;
	/// <summary>
	/// About 1.593; screens narrower than this get a shifted top container and extra camera zoom.
	/// </summary>
	public const float MIN_SCREEN_RATIO = 1720 / 1080f;

	public const string SELECTED_ATTACK_RATIO_KEY = "SaveAttackRatioKeyIndex";

	public float currentScreenRatio;

	public int selectedAttackRatioButton;

	public int lastWidth; // ! от этого параметра в BattleFactory.CreateUI зависит будет ли поставлятся экран с загрузкой.
	public int lastHeight;

	public CountdownUI	countdownUI;

	public RunesBattleUI	runesUI;
	public BattleQuestsUI	battleQuestsUI;
	[HideInInspector] public BattleResultUI battleResult;

	public bool isLoadingUIHided;

	public bool isViewerMode;

	[SerializeField()]  private BattlePlayerInformationUI	_leftPlayerInformation;
	[SerializeField()]  private BattlePlayerInformationUI	_rightPlayerInformation;

	[Header("Canvas Containers")]
	[SerializeField()] private RectTransform _topContainer;
	[SerializeField()] private RectTransform _leftContainer;
	[SerializeField()] private RectTransform _rightContainer;
	[SerializeField()] private GameObject _ratioButtonsContainer;

	[Header("UI elements")]
	[SerializeField()]  private Image 	_isPauseImage;
	[SerializeField()]  private Image 	_screenFoggingImage;

	[SerializeField()]  private Button[] 	_attackRatioButtons;

	[SerializeField()]  private Button[] 	_timeScaleButtons;

	[SerializeField()]	private Text	_protectedLevelTimer;
	[SerializeField()]	private ElementsPowerBarUI	_powerBarUI;

	[SerializeField()] private Button		_surrenderBtn;
	private Transform _canvasRectTransform;

	[Header("TD info")]
	[SerializeField()] private GameObject _tdContainer;
	[SerializeField()] private Text _wavesTDText;
	[SerializeField()] private Text _lifesTDText;

	/// <summary>
	/// Only one skill tree preview is open at a time; the stored player ID lets a second click on
	/// the same player close it.
	/// </summary>
	private SkillTree.SkillTreePreviewUI _selectedSkillTreePreviewUI;
	private byte _playerIDShowedSkillTreeUI;

	/// <summary>
	/// The first player that is non-null and not the abstract force goes to the left panel, the
	/// second to the right panel, and the rest are ignored. For example, [abstract force, A, null,
	/// B, C] puts A on the left and B on the right.
	/// </summary>
	public void InitializePlayerPortrets(BattlePlayer[] players)
	{
		BattleController battle = BattleManager.Instance.ActiveBattle;
		if(battle == null || players == null)
			return;

		int activePlayerCounter = 0;
		for (int i = 0; i < players.Length; i++) 
		{
			if(players[i] == null || players[i].memberKind == BattleMemberKind.ABSTRACT_FORCE)
				continue;

			if(activePlayerCounter == 0)
			{
				_leftPlayerInformation.SetActive(true);
				InitializePlayerInformationUI(LeagueWingsVisibleType.LEFT, players[i], _leftPlayerInformation);
				activePlayerCounter ++;
			}
			else if(activePlayerCounter == 1)
			{
				_rightPlayerInformation.SetActive(true);
				InitializePlayerInformationUI(LeagueWingsVisibleType.RIGHT, players[i], _rightPlayerInformation);
				activePlayerCounter ++;
				break;
			}
		}
	}

	public void UpdateElementalsPowerBar(BattlePlayer[] players)
	{
		if(_powerBarUI != null)
			_powerBarUI.UpdatePowerBar (players);
	}

	/// <summary>
	/// Wave 3 of 10 renders as 3/10; a negative life count is shown as 0.
	/// </summary>
	public void ShowTowerDefenceUI(short wave, short totalWaves, short lifes)
	{
		if(_tdContainer != null && !_tdContainer.activeSelf)
			_tdContainer.SetActive(true);

		if(_wavesTDText != null)
			_wavesTDText.text = wave + "/" + totalWaves;

		int lifesToShow = Mathf.Max(lifes, 0);
		if(_lifesTDText != null)
			_lifesTDText.text = lifesToShow.ToString();
	}

	public void SetVisibleSurrenderButton(bool value)
	{
		if(_surrenderBtn != null)
			_surrenderBtn.gameObject.SetActive(value);
	}

	/// <summary>
	/// Closes any open skill tree preview so it cannot stay over the result window.
	/// </summary>
	public void CreateBattleResult()
	{
		if(battleResult != null)
		{
			Debug.LogWarning("Battle result already created");
			return;
		}

		battleResult = Instantiate(BattleFactory.Instance.resCollection.battleResultUIPrefab);
		AddToCanvasGO(battleResult);

		if(_selectedSkillTreePreviewUI != null)
			Destroy(_selectedSkillTreePreviewUI.gameObject);
	}

	/// <summary>
	/// Returns null when neither panel carries the given ID.
	/// </summary>
	public BattlePlayerInformationUI GetPlayerInformation(byte playerID)
	{
		if(_leftPlayerInformation.playerID == playerID)
			return _leftPlayerInformation;
		else if(_rightPlayerInformation.playerID == playerID)
			return _rightPlayerInformation;

		return null;
	}

	public void SetVisibleTimeScaleButtons(bool value)
	{
		if(_timeScaleButtons == null)
			return;

		for (int i = 0; i < _timeScaleButtons.Length; i++) 
		{
			_timeScaleButtons[i].interactable = value;
			_timeScaleButtons[i].gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Button 1, normal speed, starts marked as current. Each listener captures its own copy of the
	/// index, because the for-loop variable i is shared by all iterations.
	/// </summary>
	public void InitializeTimeScaleButtons()
	{
		if(_timeScaleButtons == null)
			return;

		for (int i = 0; i < _timeScaleButtons.Length; i++) 
		{
			if(i == 1)
				_timeScaleButtons[i].interactable = false;
			
			_timeScaleButtons[i].gameObject.SetActive(true);
			int id = i;
			_timeScaleButtons[i].onClick.AddListener(() => OnClickTimeScaleBtn(id));
		}
	}

	public void SetVisibleCentralLevelTimer(bool value)
	{
		if(_protectedLevelTimer != null)
			_protectedLevelTimer.enabled = value;
	}

	public void SetVisiblePowerBarUI(bool value)
	{
		if(_powerBarUI != null)
			_powerBarUI.gameObject.SetActive(value);
	}

	/// <summary>
	/// Needs _canvasRectTransform from Awake. The flag is set even when no loading screen is found
	/// among the canvas children.
	/// </summary>
	public void HideLoadingUI()
	{
		isLoadingUIHided = true;
		LoadingBattleUI loading = _canvasRectTransform.GetComponentInChildren<LoadingBattleUI>();
		if(loading != null)
			loading.Hide();
	}

	public void SetVisibleAttackRatioButtons (bool value)
	{
		if (_ratioButtonsContainer != null) 
		{
			_ratioButtonsContainer.gameObject.SetActive (value);
		}
	}

	public void SetLevelTimerText(string text)
	{
		_protectedLevelTimer.text = text; 
	}

	public void AddToCanvasGO(CachedRectTransform view)
	{
		view.cachedRectTransform.SetParent(_canvasRectTransform, false);
	}

	/// <summary>
	/// Clamps to 0..4, disables the chosen button so it reads as selected and enables the others,
	/// then saves the index so the next Awake restores it.
	/// </summary>
	public void SetSelectedAttackRatioButton(int index)
	{
		index = Mathf.Clamp(index, 0, 4);
		for (int i = 0; i < _attackRatioButtons.Length; i++) 
		{
			_attackRatioButtons[i].interactable = i != index;
		}
		selectedAttackRatioButton = index;
		PlayerPrefs.SetInt(SELECTED_ATTACK_RATIO_KEY, index);
	}

	/// <summary>
	/// Below the minimum ratio, the top container moves down by half the spare height. With a
	/// 1920x1440 canvas, 1920 / 1.593 ≈ 1205.6, which gives an offset of about 117.
	/// </summary>
	public void UpdateCanvasSize()
	{
		float width = cachedRectTransform.sizeDelta.x;
		float height = cachedRectTransform.sizeDelta.y;

		float underSideElementsOffset = 0;

		if (currentScreenRatio < MIN_SCREEN_RATIO)
		{
			float extraYOffset = (height - (width / MIN_SCREEN_RATIO)) / 2f;
			if(_topContainer != null)
				_topContainer.anchoredPosition = new Vector2 (0, -extraYOffset);

			underSideElementsOffset = 100; // 100 - ручной подбор.
		}
		else
		{
			if(_topContainer != null)
				_topContainer.anchoredPosition = Vector2.zero;
			
			// Uses integer arithmetic, so the fraction is dropped. For example, 1680x1050 gives
			// 1728, and the side containers then move inward by (1920 - 1728) / 2 = 96.
			float realWidth = Screen.width * DEFAULT_SCREEN_HEIGHT / Screen.height;

			underSideElementsOffset = (Mathf.Max (0, DEFAULT_SCREEN_WIDTH - realWidth) / 2);
		}

		if(_leftContainer != null)
			_leftContainer.anchoredPosition = new Vector2 (underSideElementsOffset, 0);
		if(_rightContainer != null)
			_rightContainer.anchoredPosition = new Vector2 (-underSideElementsOffset, 0);
	}

	/// <summary>
	/// Screens narrower than the minimum ratio get a larger orthographic size so the 1720-unit
	/// width still fits. For 1024x768: 1024/1720 ≈ 0.595, times 1080 ≈ 643, and 768/643 ≈ 1.19. All
	/// other screens use 1.
	/// </summary>
	public void UpdateCameraSize()
	{
		float screenRatio = (float)Screen.width / (float)Screen.height;

		float zoomAdjustment = 1;

		if (screenRatio < MIN_SCREEN_RATIO)
		{
			float fixedWidth = Screen.width / (float)MIN_SCREEN_WIDTH;
			float fixedHeight = fixedWidth * DEFAULT_SCREEN_HEIGHT;

			zoomAdjustment = (float)Screen.height / fixedHeight;
		}
		else
		{
			zoomAdjustment = 1;
		}

		if(zoomAdjustment > 0)
			Camera.main.orthographicSize = zoomAdjustment;
	}

	void Awake()
	{
		SetScreenFoggingAlpha(FOGGING_DEFAULT_ALPHA);
		SetIsPause(false);
		if(_tdContainer != null)
			_tdContainer.SetActive(false);

		_leftPlayerInformation.SetActive(false);
		_rightPlayerInformation.SetActive(false);

		_canvasRectTransform = GameObject.Find("Canvas").transform;

		if(_protectedLevelTimer != null)
			_protectedLevelTimer.text = string.Empty;

		// PlayerPrefs.GetInt returns 0 when the key is missing, so the first button starts
		// selected.
		selectedAttackRatioButton = PlayerPrefs.GetInt (SELECTED_ATTACK_RATIO_KEY);
		for (int i = 0; i < _attackRatioButtons.Length; i++) 
		{
			if(selectedAttackRatioButton == i)
				_attackRatioButtons[i].interactable = false;
			
			int buttonIndex = i;
			_attackRatioButtons[i].onClick.AddListener(() => SetSelectedAttackRatioButton(buttonIndex));
		}

		if(_surrenderBtn != null)
		{
			// The button disables itself before surrendering, so further clicks do nothing.
			_surrenderBtn.onClick.AddListener(()=>
			{
				_surrenderBtn.interactable = false;
				if(BattleManager.Instance.ActiveBattle != null)
					BattleManager.Instance.ActiveBattle.Surrender();
			});
		}

		// Time-scale buttons start hidden until InitializeTimeScaleButtons or
		// SetVisibleTimeScaleButtons shows them.
		for (int i = 0; i < _timeScaleButtons.Length; i++) 
		{
			_timeScaleButtons[i].gameObject.SetActive(false);
		}

		SetVisibleAttackRatioButtons(true);
		SetVisiblePowerBarUI(false);

		SetVisibleCentralLevelTimer(false);
	}
	
	/// <summary>
	/// Ids 0 to 3 map to time scales 0 (paused), 1, 3 and 10, and any other id falls back to 1. The
	/// pressed button is disabled to mark it active.
	/// </summary>
	private void OnClickTimeScaleBtn(int id)
	{
		float scale = 1;
		switch (id) 
		{
		case 0:
			scale = 0;
			break;
		case 1:
			scale = 1;
			break;
		case 2:
			scale = 3;
			break;
		case 3:
			scale = 10;
			break;
		}
		Time.timeScale = scale;

		for (int i = 0; i < _timeScaleButtons.Length; i++) 
		{
			_timeScaleButtons[i].interactable = i != id;
		}
	}

	/// <summary>
	/// Runes are shown for the controlled player, or for every player in viewer mode, and only when
	/// the player has rune slots. Only the controlled player's rune buttons go to runesUI for
	/// input.
	/// </summary>
	private void InitializePlayerInformationUI(LeagueWingsVisibleType wingsDirection, BattlePlayer player, BattlePlayerInformationUI playerUI)
	{
		BattleController battle = BattleManager.Instance.ActiveBattle;
		if(battle == null || player == null || playerUI == null)
			return;
		
		playerUI.Initialize(player, wingsDirection);

		if(isViewerMode)
		{
			playerUI.ChangeColorPortretBorder(ElementValues.GetColorByElement(player.element));
		}

		if(player.playerId == battle.ControlledPlayerID || isViewerMode)
		{
			if(player.maxRuneCounts > 0)
			{
				playerUI.InitializeRunesUI(player.maxRuneCounts, player.runes, player.battleBonusValues);
				if(player.playerId == battle.ControlledPlayerID)
					runesUI.InitializeButtons(playerUI.GetRuneButtons());
			}
		}

		if(player.skillTree != null)
		{
			playerUI.SetSkillTree(player.skillTree);
			playerUI.OnClickShowSkillTree += OnClickShowSkillTree;
		}
	}

	/// <summary>
	/// A click while a preview is open closes it. If the preview belonged to the same player, the
	/// method stops there as a toggle; otherwise it opens a preview for the new player. Sibling
	/// index 1 places it right after the canvas's first child.
	/// </summary>
	private void OnClickShowSkillTree(byte playerID, SkillTree.SkillTreeData skillTree)
	{
		if(_selectedSkillTreePreviewUI != null)
		{
			Destroy(_selectedSkillTreePreviewUI.gameObject);
			if(playerID == _playerIDShowedSkillTreeUI)
				return;
		}
		_playerIDShowedSkillTreeUI = playerID;

		_selectedSkillTreePreviewUI = Instantiate (BattleFactory.Instance.resCollection.skillTreePreviewUI);
		AddToCanvasGO(_selectedSkillTreePreviewUI);
		_selectedSkillTreePreviewUI.cachedRectTransform.SetSiblingIndex(1);
		_selectedSkillTreePreviewUI.OnClickHide += OnDestroySkillTreeUI;
		_selectedSkillTreePreviewUI.SetSkillsProgress(skillTree);
	}

	/// <summary>
	/// Unsubscribes before destroying, so the handler is not left attached to the destroyed
	/// preview.
	/// </summary>
	private void OnDestroySkillTreeUI()
	{
		if(_selectedSkillTreePreviewUI != null)
		{
			_selectedSkillTreePreviewUI.OnClickHide -= OnDestroySkillTreeUI;
			Destroy(_selectedSkillTreePreviewUI.gameObject);
		}
	}

	/// <summary>
	/// Cancels any rune selection in progress before hiding the rune panel.
	/// </summary>
	public void HideUIElementsAfterEndBattle()
	{
		SetIsPause(false);
		SetVisibleSurrenderButton(false);
		SetVisibleTimeScaleButtons(false);
		SetVisibleAttackRatioButtons(false);

		if (runesUI != null) 
		{
			runesUI.CancelSelecting ();
			runesUI.SetActive (false);
		}
		if (battleQuestsUI != null) 
		{
			battleQuestsUI.SetVisible (false);
		}
	}

	public void SetIsPause(bool value)
	{
		if(_isPauseImage != null)
			_isPauseImage.gameObject.SetActive(value); 
	}

	public void SetScreenFoggingAlpha(float alpha)
	{
		if(_screenFoggingImage != null)
			_screenFoggingImage.color = new Color(1,1,1, alpha); 
	}

	/// <summary>
	/// Caching the size here stops Update from re-running the layout every frame.
	/// </summary>
	private void UpdateScreenValues()
	{
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		currentScreenRatio = (float)lastWidth / (float)lastHeight;
	}

	/// <summary>
	/// Screen values must be refreshed before UpdateCanvasSize, which reads currentScreenRatio.
	/// Because lastWidth starts at 0, the first frame always runs the layout. Only the first number
	/// key in this chain is handled per frame.
	/// </summary>
	protected virtual void Update()
	{
		if (Screen.width != lastWidth || Screen.height != lastHeight)
		{
			UpdateScreenValues();
			UpdateCanvasSize();
			UpdateCameraSize();
		}

		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			SetSelectedAttackRatioButton(0);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			SetSelectedAttackRatioButton(1);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			SetSelectedAttackRatioButton(2);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			SetSelectedAttackRatioButton(3);
		}
	}
}
