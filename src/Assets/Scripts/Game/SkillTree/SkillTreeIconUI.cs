/*
 * Works as a clickable skill icon: it reports left and right clicks to subscribers as button 0 or
 * 1, shows its level text and borders according to a SkillState, and opens a description tooltip
 * once the pointer has rested on it. Its position in the tree comes from Initialize and its branch
 * from SetBranch, and Update does nothing until a branch is set. The hover delay is timed in
 * Update and reset by OnPointerEnter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Utils;

public class SkillTreeIconUI : CachedRectTransform, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	public delegate void OnClickButton (SkillTreeIconUI skillIcon, int mouseButton);

	public event OnClickButton OnClick;
	[SerializeField]
	private GameObject _skillsCountContainer;
	[SerializeField]
	private Text _levelText;
	[SerializeField]
	private Image _sprite;
	[SerializeField]
	private GameObject _greyBorder;
	[SerializeField]	
	private GameObject _greenBorder;
	[SerializeField]	
	private GameObject _goldBorder;
	[SerializeField]	
	private GameObject _goldBorderGlow;

	public int stairIndex;
	public int skillIndex;

	/// <summary>
	/// Static, so all icons share one material. The first icon to wake copies it from its own
	/// sprite material.
	/// </summary>
	private static Material _grayscaleMaterial;

	private SkillTree.AbstractSkillBranch _branch;

	private bool _isMouseHover;
	private Vector3 _lastMouseHoverPosition;
	private Vector3 _tooltipOffsetPos = new Vector3 (0, 0.11f);
	private float _mouseHoverTime;

//////////////////////////////// UNITY FUNCTIONS /////////////////////////////////////
	private void Awake () {
		if (_grayscaleMaterial == null) {
			_grayscaleMaterial = GameObject.Instantiate(_sprite.material);
		}

		if (_goldBorderGlow != null) {
			_goldBorderGlow.SetActive (false);
		}
	}

	private void Update () {
		if (_branch == null) {
			return;
		}
		if (_isMouseHover && (TooltipUI.Instance != null)) {
			// A squared distance below 0.01 means the pointer moved less than 0.1 units since the
			// last frame.
			bool mouseStop = (Input.mousePosition - _lastMouseHoverPosition).sqrMagnitude < 0.01f;
			if (!TooltipUI.Instance.IsActive && mouseStop) {
				// Time only adds up in still frames and is not cleared when the pointer moves. The
				// tooltip opens after more than 0.4 s of still frames in total since entering,
				// counted only while no tooltip is shown.
				_mouseHoverTime += Time.deltaTime;
				if (_mouseHoverTime > 0.4f) {
					_mouseHoverTime = 0;
					InitializeTooltip();
				}
			}
			// Stored on every hovered frame, so the stillness test always compares consecutive
			// frames.
			_lastMouseHoverPosition = Input.mousePosition;
		}
	}
//////////////////////////////// PUBLIC FUNCTIONS /////////////////////////////////////
	public void Initialize (int stair, int skill) {
		stairIndex = stair;
		skillIndex = skill;
	}
	public void SetBranch (SkillTree.AbstractSkillBranch branch) {
		_branch = branch;
	}

	public void OnPointerClick (PointerEventData eventData) {
		if (OnClick == null) {
			return;
		}

		// Any other button, such as the middle one, raises no event and still reaches the tooltip
		// refresh below.
		if (eventData.button == PointerEventData.InputButton.Left) {
			OnClick (this, 0);
		} else if (eventData.button == PointerEventData.InputButton.Right) {
			OnClick (this, 1);
		}

		// Refreshes a tooltip that is already open, because the click handler may have changed the
		// skill's level.
		if (TooltipUI.Instance != null && TooltipUI.Instance.IsActive) {
			TooltipUI.Instance.UpdateTooltipText (_branch.GetSkillDescription(stairIndex, skillIndex));
		}
	}

	public void SetVisibleTextContainer (bool value) {
		if (_skillsCountContainer != null) {
			_skillsCountContainer.SetActive (value);
		}
	}

	public void SetSkillLevel (string text) {
		if (text == null) {
			text = string.Empty;
		}
		if (_levelText != null) {
			_levelText.text = text;
		}
	}

	public void SetState (SkillState state) {
		if (_sprite != null) {
			if (state == SkillState.LOCK || state == SkillState.UNLOCK) {
				// LOCK and UNLOCK share the copied material and the grey border. Every other state
				// sets the material to null, which returns the Image to its default UI material.
				_sprite.material = _grayscaleMaterial;
			} else {
				_sprite.material = null;
			}
		}

		if (_greyBorder != null) {
			_greyBorder.SetActive (state == SkillState.LOCK || state == SkillState.UNLOCK);
		}

		if (_greenBorder != null) {
			_greenBorder.SetActive (state == SkillState.IN_PROGRESS);
		}

		if (_goldBorder != null) {
			// MAX, BONUSES and MAX_BRANCH_BONUSES all show the gold border. Only IN_PROGRESS shows
			// the green one.
			_goldBorder.SetActive ((state == SkillState.MAX_BRANCH_BONUSES)  
				|| state == SkillState.MAX || state == SkillState.BONUSES);
		}
	}

	#region IPointerEnterHandler impl
	public void OnPointerEnter (PointerEventData eventData) {
		_isMouseHover = true;
		// Resetting the timer here restarts the delay on each entry.
		_mouseHoverTime = 0;
	}
	#endregion

	#region IPointerExitHandler impl
	public void OnPointerExit (PointerEventData eventData) {
		_isMouseHover = false;
	}
	#endregion

//////////////////////////////// PRIVATE FUNCTIONS /////////////////////////////////////
	
	private void InitializeTooltip () {
		// When the stair index equals STAIRS_COUNT, the tooltip goes 0.11 above the icon with mode
		// 0. Every other icon places it 0.11 below with mode 1.
		if (stairIndex == SkillTree.AbstractSkillBranch.STAIRS_COUNT) {
			string text = _branch.GetSkillDescription(stairIndex, skillIndex);
			
			TooltipUI.Instance.ShowTooltip (text);
			TooltipUI.Instance.SetPosition (cachedRectTransform.position + _tooltipOffsetPos, 0);
		} else {
			string text = _branch.GetSkillDescription(stairIndex, skillIndex);
			
			TooltipUI.Instance.ShowTooltip (text);
			TooltipUI.Instance.SetPosition (cachedRectTransform.position - _tooltipOffsetPos, 1);
		}
	}
}
