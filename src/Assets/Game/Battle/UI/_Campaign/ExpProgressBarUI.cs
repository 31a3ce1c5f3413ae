/*
 * Shows a player's level and an experience bar whose fill is scaled along x, and animates an
 * experience gain after a battle. InitializeAddExpAnimation starts a coroutine that moves a slice
 * of the bonus into the current experience each frame. When the threshold from PlayerManager is
 * reached, the level goes up and the bar restarts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Player level and experience bar; after a battle it shows the received experience filling the bar.
/// </summary>
public class ExpProgressBarUI : CachedRectTransform
{
	/// <summary>
	/// Experience added per second; a bonus of 120 fills over about 2 seconds.
	/// </summary>
	private const float ADD_EXP_SPEED_INSEC = 60f;

	[SerializeField] Text _levelText;
	[SerializeField] GameObject _expBarContainer;
	[SerializeField] RectTransform _expBarFill;
	[SerializeField] Text _addExpText;

	public void SetLevel(int level)
	{
		_levelText.text = level.ToString();
	}

	public void SetVisibleExpBar(bool value)
	{
		_expBarContainer.SetActive(value);
	}

	public void SetExpBarRatio(float ratio)
	{
		_expBarFill.localScale = new Vector3(Mathf.Clamp01(ratio), 1f, 1f);
	}

	public void InitializeAddExpAnimation(int startLevel, int startExp, int bonusExp)
	{
		StartCoroutine(AddExpAnimation(startLevel, startExp, bonusExp));
	}

	private IEnumerator AddExpAnimation(int level, float exp, float bonusExp)
	{
		if (_addExpText != null)
		{
			_addExpText.text = "+" + bonusExp;
		}

		PlayerManager playerManager = PlayerManager.Instance;
		while (bonusExp > 0f && level < PlayerManager.MAX_LEVEL)
		{
			// The slice is capped by the bonus left, so the last frame adds exactly the remainder
			// and bonusExp reaches 0.
			float addedExp = Mathf.Min(bonusExp, ADD_EXP_SPEED_INSEC * Time.deltaTime);
			exp += addedExp;
			bonusExp -= addedExp;

			int levelUpExp = playerManager.GetLevelUpExpirienceCount(level);
			// At most one level-up per frame; the leftover exp carries into the next level.
			if (exp >= levelUpExp)
			{
				exp -= levelUpExp;
				level++;
				SetLevel(level);
			}

			// At the maximum level the bar is shown full instead of dividing by a next threshold.
			SetExpBarRatio(level < PlayerManager.MAX_LEVEL ? exp / playerManager.GetLevelUpExpirienceCount(level) : 1f);
			yield return null;
		}
	}
}
