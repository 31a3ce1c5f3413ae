/*
 * Shows league wings and a subleague number beside a portrait. SetLeague picks the sprite indexed
 * by the league value and hides both when the league is NONE. RecreateUI puts a fresh prefab
 * instance in this one's place, destroys this object and returns the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Wings beside a player portret: their look shows the player's multiplayer league and subleague.
/// </summary>
public class LeagueWingsUI : CachedRectTransform, IRecreateUI<LeagueWingsUI>
{
	[SerializeField]
	private Image _wingsImage;
	[SerializeField]
	private Sprite[] _leagueSprites;
	[SerializeField]
	private Text _subleagueText;

	public void SetLeague(MultiplayerLeague league, byte subleague)
	{
		bool haveLeague = league != MultiplayerLeague.NONE;
		int spriteIndex = (int)league;

		if (_wingsImage != null)
		{
			_wingsImage.enabled = haveLeague;
			// A league value past the sprite array keeps the previous sprite.
			if (spriteIndex < _leagueSprites.Length)
			{
				_wingsImage.sprite = _leagueSprites[spriteIndex];
			}
		}

		if (_subleagueText != null)
		{
			_subleagueText.text = haveLeague ? subleague.ToString() : string.Empty;
		}
	}

	#region IRecreateUI implementation

	public LeagueWingsUI RecreateUI()
	{
		LeagueWingsUI tempPrefab = GameResource.Instance.prefabsCollection.leagueWingsPrefab;
		LeagueWingsUI newUI = null;
		if (tempPrefab != null)
		{
			newUI = Instantiate<LeagueWingsUI>(tempPrefab);

			newUI.cachedRectTransform.SetParent(cachedRectTransform.parent, false);
			newUI.cachedRectTransform.localPosition = cachedRectTransform.localPosition;
			newUI.cachedRectTransform.localScale = cachedRectTransform.localScale;
			newUI.gameObject.SetActive(gameObject.activeSelf);
		}
		// This object is destroyed even when no prefab is set, and null is then returned.
		Destroy(gameObject);
		return newUI;
	}

	#endregion
}
