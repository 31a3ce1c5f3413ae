/*
 * Pre-battle panel that shows the player's runes and how skill points split over the attack, rune
 * and defensive trees. Rune buttons are built through RuneButtonUI, as in the battle HUD. When a
 * CanvasGroup sits on the same object, Show fades the panel in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Battle;
using Battle.Runes;
using SkillTree;

/// <summary>
/// What the player takes to a battle: the runes and the skills of the selected skill tree.
/// </summary>
public class PlayerBattlePrepareUI : CachedRectTransform
{
	/// <summary>
	/// Alpha gained per second; a fade from 0 takes 0.25 s.
	/// </summary>
	private const float SHOW_ALPHA_SPEED_INSEC = 4f;

	[SerializeField] private Text _runesTitleText;
	[SerializeField] private Text _skillTreeTitleText;
	[SerializeField] private Text _skillsDistributionText;

	[SerializeField] private RuneButtonUI _runeButtonPrefab;
	[SerializeField] private RectTransform _runesContainer;

	private List<RuneButtonUI> _runeButtons;

	private CanvasGroup _canvasGroup;

	public void UpdateTextLanguage()
	{
		if (_runesTitleText != null)
		{
			_runesTitleText.text = LanguageManager.GetText("runes_caps");
		}
		if (_skillTreeTitleText != null)
		{
			_skillTreeTitleText.text = LanguageManager.GetText("skillTree_caps");
		}
	}

	public void UpdateSkillTreeUI(SkillTreeData skillTree)
	{
		// Totals of 3, 1 and 5 give "3 / 1 / 5"; skillTree must not be null.
		_skillsDistributionText.text = skillTree.attackTree.GetTotalSkills() + " / " 
			+ skillTree.runeTree.GetTotalSkills() + " / " + skillTree.defenciveTree.GetTotalSkills();
	}

	public void InitializeRunesUI(int runesCount, List<Rune> runes, BattlePlayerBonusValues bonusValues)
	{
		_runeButtons = RuneButtonUI.RecreateButtons(_runeButtons, _runeButtonPrefab, _runesContainer, runesCount);
		UpdateRunesUI(runes, bonusValues);
	}

	/// <param name="bonusValues">Skill tree bonuses of the player, null: no bonuses</param>
	public void UpdateRunesUI(List<Rune> runes, BattlePlayerBonusValues bonusValues)
	{
		RuneButtonUI.UpdateButtons(_runeButtons, runes, bonusValues);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		if (_canvasGroup != null)
		{
			_canvasGroup.alpha = 0f;
			StartCoroutine(IncreaseAlpha());
		}
	}

	/// <summary>
	/// An override must call base.Awake, or _canvasGroup stays null and Show skips the fade.
	/// </summary>
	protected virtual void Awake()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	private IEnumerator IncreaseAlpha()
	{
		while (_canvasGroup.alpha < 1f)
		{
			// Capped at 1 so the loop ends at exactly full opacity.
			_canvasGroup.alpha = Mathf.Min(1f, _canvasGroup.alpha + SHOW_ALPHA_SPEED_INSEC * Time.deltaTime);
			yield return null;
		}
	}
}
