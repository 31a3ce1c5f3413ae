using UnityEngine;
using System;
using UnityEngine.UI;
using Utils;

namespace SkillTree {
/// <summary>
/// Draws one skill branch: icons, stair markers, ultimate wings and the count. Initialize must run
/// before UpdateView, which reads the branch.
/// </summary>
public class SkillBranchComponent : MonoBehaviour {

	public delegate void OnClickIconDelegate(SkillTreeKind kind, int mouseButtonIndex, int stair, int index);
	public event OnClickIconDelegate OnClickIcon;

	[SerializeField]
	private Text _titleBranchText;

	[SerializeField]
	private Text _treeCountText;

	[SerializeField]
	private GameObject[] _stairs;

	[SerializeField]
	private SkillTreeIconUI[] _skills;

	[SerializeField]
	private GameObject[] _ultimateWings;

	private Color _defaultBranchTextColor;

	private Color _greyTitleColor = MyMathfUtils.HexToColor (0x2c313c);

	public bool showCountNearCanUpgradeSkills;

	private AbstractSkillBranch _skillBranch;

//////////////////////////////// UNITY FUNCTIONS /////////////////////////////////////
	
	private void Awake () {
		if (_titleBranchText != null) {
			_defaultBranchTextColor = _titleBranchText.color;
			if (_treeCountText != null) {
				_treeCountText.color = _defaultBranchTextColor;
			}
		} else {
			_defaultBranchTextColor = Color.white;
		}

		// Inicializacion de stairs
		for (int i = 0; i < _skills.Length; i++) {
			if (_skills[i] != null) {
				// The flat array index splits into stair and slot. With 3 kinds per stair, element
				// 7 is stair 2, slot 1. GetSkillTreeIcon does the reverse.
				int stair = i / AbstractSkillBranch.SKILL_KINDS_IN_STAIR;
				int skill = i % AbstractSkillBranch.SKILL_KINDS_IN_STAIR;
				_skills[i].Initialize (stair, skill);
				_skills[i].OnClick += OnClickSkill;
			}
		}
	}

	private void OnDestroy () {		
		for (int i = 0; i < _skills.Length; i++) {
			if (_skills[i] != null) {
				_skills[i].OnClick -= OnClickSkill;
			}
		}
	}
//////////////////////////////// PUBLIC FUNCTIONS /////////////////////////////////////

	public void Initialize (AbstractSkillBranch skillTree) {
		_skillBranch = skillTree;
		UpdateView ();

		for (int i = 0; i < _skills.Length; i++) {
			SkillTreeIconUI skillUI = _skills[i];
			if (skillUI != null) {
				skillUI.SetBranch(skillTree);
			}
			// Only elements below SKILLS_KIND_COUNT are checked, so extra icons such as the
			// ultimate are never hidden here. The stair and slot indices read here were set in
			// Awake.
			if (i < AbstractSkillBranch.SKILLS_KIND_COUNT && _skills[i] != null) {
				int lvl = skillTree.GetMaxLevel (skillUI.stairIndex, skillUI.skillIndex);
				// A skill with no levels has nothing to show, so its icon is hidden.
				if (lvl < 1) {
					skillUI.gameObject.SetActive(false);
				}
			}
		}

	}

	public void UpdateView () {
		SetSkillsCount(_skillBranch.GetTotalSkills ());
		
		bool isBranchMaxUpgraded = _skillBranch.IsMaxUpgraded ();
		// Проход по уровням древа
		for (int i = 0; i < AbstractSkillBranch.STAIRS_COUNT; i++) {
			if (i < _stairs.Length) {
				// A stair marker shows only while that stair is maxed and the branch is not. Once
				// the whole branch is maxed, every marker hides.
				_stairs [i].SetActive (_skillBranch.StairMaxUpgraded (i) && !isBranchMaxUpgraded);
			}

			for (int k = 0; k < AbstractSkillBranch.SKILL_KINDS_IN_STAIR; k++) {
				int max = _skillBranch.GetMaxLevel (i, k);
				if (max > 0) {
					int curr = _skillBranch.GetCurrLevel (i, k);
					// Проход по скилам
					SkillTreeIconUI icon = GetSkillTreeIcon (i, k);
					if (icon != null) {
						SkillState state = CalcSkillState (i, k);
						// The level text, e.g. "0/5", shows once a level is bought. It also shows
						// at zero for an unlocked skill when showCountNearCanUpgradeSkills is set.
						bool inProgress = (curr > 0) || (state == SkillState.UNLOCK && this.showCountNearCanUpgradeSkills);
						icon.SetVisibleTextContainer(inProgress);
						icon.SetSkillLevel (curr + "/" + max);
						icon.SetState (state);
					}
				}
			}
		}

		// Проверка статуса ульты
		SkillState ultState = _skillBranch.GetUltState ();
		// Element 12 holds the ultimate icon. Its state comes from the branch, not from
		// CalcSkillState.
		if (_skills.Length > 12 && _skills[12] != null) {
			_skills [12].SetState (ultState);
		}
		// The two wings are exclusive: the second shows only when the ultimate state is
		// MAX_BRANCH_BONUSES.
		if (_ultimateWings.Length > 0 && _ultimateWings[0] != null) {
			_ultimateWings [0].SetActive (!(ultState == SkillState.MAX_BRANCH_BONUSES));
		}
		if (_ultimateWings.Length > 1 && _ultimateWings[1] != null) {
			_ultimateWings [1].SetActive (ultState == SkillState.MAX_BRANCH_BONUSES);
		}
	}

	void OnClickSkill (SkillTreeIconUI skillIcon, int mouseButton) {
		if (OnClickIcon != null) {
			OnClickIcon(this._skillBranch.GetKind(), mouseButton, skillIcon.stairIndex, skillIcon.skillIndex);
		}
	}

	/// <summary>
	/// Возвращает объект иконки по индексам этапа и индекса скила
	/// </summary>
	/// <returns>The skill tree icon.</returns>
	/// <param name="stair">Stair.</param>
	/// <param name="index">Index.</param>
	private SkillTreeIconUI GetSkillTreeIcon (int stair, int index) {
		// Вычисление индекса скила
		int skillIndex = stair * AbstractSkillBranch.SKILL_KINDS_IN_STAIR + index;
		if (skillIndex < 0 || skillIndex >= _skills.Length) {
			return null;
		}

		return _skills[skillIndex];
	}

	/// <summary>
	/// Вычисляет состояние скила
	/// </summary>
	/// <returns> Возвращает состояние скила </returns>
	/// <param name="skillStair"> Этап скила </param>
	/// <param name="skillIndex"> Индекс скила </param>
	private SkillState CalcSkillState (int skillStair, int skillIndex) {
		if (_skillBranch == null) {
			return SkillState.LOCK;
		}
		// Если ветвь древа, к которой принадлежит скил, максимально улучшена
		// то возвращаем что скил максимально улучшен (применены бонусы)
		if (_skillBranch.IsMaxUpgraded ()) {
			return SkillState.MAX_BRANCH_BONUSES;
		}

		// Если этап скила, к которому принадлежит скил, максимально улучшен
		// то возвращаем что скил максимально улучшен (применены бонусы)
		if (_skillBranch.StairMaxUpgraded (skillStair)) {
			return SkillState.BONUSES;
		}

		// Если скил можно улучшать, проверяем остальные состояния
		int max = _skillBranch.GetMaxLevel (skillStair, skillIndex);
		if (max > 0) {
			int curr = _skillBranch.GetCurrLevel (skillStair, skillIndex);
			// Если текущий уровень совпадает с максимальным то скил максимально улучшен
			if (curr == max) {
				return SkillState.MAX;
			// Если текущий уровень больше нуля то процесс прямо сейчас прокачивает скил
			} else if (curr > 0) {
				return SkillState.IN_PROGRESS;
			} else if (_skillBranch.StairOpen(skillStair)) {
				return SkillState.UNLOCK;
			}
		}

		// Иначе возвращаем состояние закрыт
		return SkillState.LOCK;
	}

	public void SetBranchTitleText (string titleText) {
		if (_titleBranchText != null) {
			_titleBranchText.text = titleText;
		}
	}

	public void SetSkillsCount(int count) {
		if (_treeCountText != null) {
			// Zero or negative blanks the count and greys the title.
			if (count <= 0) {
				_treeCountText.text = string.Empty;
			} else {
				_treeCountText.text = count.ToString ();
			}
		}

		if (_titleBranchText != null) {
			_titleBranchText.color = count > 0 ? _defaultBranchTextColor : _greyTitleColor;
		}
	}

	public void ResetSkillTree () {
		if (_skillBranch != null) {
			_skillBranch.ClearBranch ();
		}
		UpdateView ();
	}
}

}
