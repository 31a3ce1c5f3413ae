/*
 * Battle HUD panel for one player. Initialize fills the name and level and instantiates a new
 * portrait, replacing any earlier one. InitializeRunesUI rebuilds the rune buttons through
 * RuneButtonUI, and UpdateRunesUI refreshes them. SetSkillTree stores the tree that the skill tree
 * button reports, with the player id, through OnClickShowSkillTree. UseRuneAnimation shows the
 * used rune, and a coroutine started by name hides it after a fixed time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battle;
using Battle.Runes;
using SkillTree;

/// <summary>
/// Battle HUD of a player: portret, name, level, rune buttons, skill tree button, surrender icon.
/// </summary>
public class BattlePlayerInformationUI : CachedRectTransform
{
	/// <summary>
	/// Seconds the used rune stays visible; each new use restarts the count.
	/// </summary>
	private const float USED_RUNE_SHOW_TIME = 1.5f;

	public delegate void ClickShowSkillTreeDelegate(byte playerID, SkillTreeData skillTree);

	public event ClickShowSkillTreeDelegate OnClickShowSkillTree;

	[SerializeField] private Text _playerNameText;
	[SerializeField] private Text _levelText;
	[SerializeField] private RectTransform _portretContainer;
	[SerializeField] private GameObject _surrenderIcon;
	[SerializeField] private Button _skillTreeButton;

	[Header("Runes")]
	[SerializeField] private RuneButtonUI _runeButtonPrefab;
	[SerializeField] private RectTransform _runesContainer;
	[SerializeField] private RuneButtonUI _usedRuneUI;

	public byte playerID { get; private set; }

	private PlayerPortretUI _playerPortretUI;
	private List<RuneButtonUI> _runeButtons;
	private SkillTreeData _skillTree;

	public void Initialize(BattlePlayer player, LeagueWingsVisibleType wingsVisibleType)
	{
		playerID = player.playerId;
		_playerNameText.text = player.playerName;
		if (_levelText != null)
		{
			_levelText.text = player.level.ToString();
		}

		// Calling Initialize again destroys the old portrait, so only one stays under the
		// container.
		if (_playerPortretUI != null)
		{
			Destroy(_playerPortretUI.gameObject);
		}
		_playerPortretUI = Instantiate<PlayerPortretUI>(GameResource.Instance.prefabsCollection.playerPortretPrefab);
		// With false, the portrait keeps its local position, rotation and scale relative to the
		// new parent.
		_playerPortretUI.cachedRectTransform.SetParent(_portretContainer, false);
		_playerPortretUI.Initialize(player.portretID, wingsVisibleType, player.multiplayerRating);
	}

	public void ChangeColorPortretBorder(Color color)
	{
		// Initialize must run first; before it the portrait is null.
		_playerPortretUI.ChangeColorBackImage(color);
	}

	public void SetSurrenderIconVisible(bool value)
	{
		_surrenderIcon.SetActive(value);
	}

	public void SetSkillTree(SkillTreeData skillTree)
	{
		_skillTree = skillTree;
		// The button is visible only while a tree is set; null hides it.
		_skillTreeButton.gameObject.SetActive(skillTree != null);
	}

	#region Runes

	public void InitializeRunesUI(int runesCount, List<Rune> runes, BattlePlayerBonusValues bonusValues)
	{
		// The returned list replaces _runeButtons, so later UpdateRunesUI and GetRuneButtons work
		// on the new buttons.
		_runeButtons = RuneButtonUI.RecreateButtons(_runeButtons, _runeButtonPrefab, _runesContainer, runesCount);
		UpdateRunesUI(runes, bonusValues);
	}

	public void UpdateRunesUI(List<Rune> runes, BattlePlayerBonusValues bonusValues)
	{
		RuneButtonUI.UpdateButtons(_runeButtons, runes, bonusValues);
	}

	public RuneButtonUI[] GetRuneButtons()
	{
		if (_runeButtons == null)
		{
			// Before any runes are set up, callers get an empty array rather than null.
			return new RuneButtonUI[0];
		}
		return _runeButtons.ToArray();
	}

	public RuneButtonUI GetRuneButton(int index)
	{
		if (_runeButtons == null || index < 0 || index >= _runeButtons.Count)
		{
			return null;
		}
		return _runeButtons[index];
	}

	/// <summary>Shows for a while the rune the player has just used</summary>
	public void UseRuneAnimation(Rune rune)
	{
		// Coroutines cannot start on an inactive object, so the animation is skipped while the
		// panel is hidden.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		_usedRuneUI.Initialize(rune, 0f);
		_usedRuneUI.gameObject.SetActive(true);

		// The string form matches the coroutine started by name. A second rune within 1.5 s
		// restarts the timer, so an earlier timer cannot hide the new rune.
		StopCoroutine("HideUsedRuneAfterTime");
		StartCoroutine("HideUsedRuneAfterTime");
	}

	private IEnumerator HideUsedRuneAfterTime()
	{
		yield return new WaitForSeconds(USED_RUNE_SHOW_TIME);
		_usedRuneUI.gameObject.SetActive(false);
	}

	#endregion

	private void OnClickSkillTreeButton()
	{
		// A listener and a tree are both needed; otherwise the click does nothing.
		if (OnClickShowSkillTree != null && _skillTree != null)
		{
			OnClickShowSkillTree(playerID, _skillTree);
		}
	}

	private void Awake()
	{
		// The surrender icon, used-rune display and skill tree button start hidden until they are
		// set.
		_surrenderIcon.SetActive(false);
		_usedRuneUI.gameObject.SetActive(false);
		_skillTreeButton.gameObject.SetActive(false);
		_skillTreeButton.onClick.AddListener(OnClickSkillTreeButton);
	}
}
