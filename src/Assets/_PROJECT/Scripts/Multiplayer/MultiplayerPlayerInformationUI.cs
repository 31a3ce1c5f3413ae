/*
 * Shows a player's name and portrait in the matchmaking UI. Awake destroys any portrait found
 * among the object's children, and each Initialize call destroys the portrait it holds, then
 * instantiates a new one from the shared prefab and fills it with the portrait ID and league
 * progress.
 */
using System;
using Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Manages UI element for the player avatar and name using it in the matchmaking stage.
/// </summary>
public class MultiplayerPlayerInformationUI : PlayerBattlePrepareUI
{
	[SerializeField] private Text _playerName;

    private PlayerPortretUI _playerPortretUI;

	public void Initialize(string playerName, int portretID, MultiplayerRating leagueProgress)
	{
		_playerName.text = playerName;
		
		if (_playerPortretUI != null)
			Destroy(_playerPortretUI.gameObject);

        _playerPortretUI = Object.Instantiate<PlayerPortretUI>(GameResource.Instance.prefabsCollection.playerPortretPrefab);
        _playerPortretUI.cachedRectTransform.SetParent(cachedRectTransform, false);
        // Index 1 makes the portrait the second child, so it draws after the first sibling.
        _playerPortretUI.cachedRectTransform.SetSiblingIndex(1);
        _playerPortretUI.Initialize(portretID,LeagueWingsVisibleType.BOTH, leagueProgress);

    }

	protected override void Awake()
	{
		base.Awake();

		_playerPortretUI = gameObject.GetComponentInChildren<PlayerPortretUI>();
		if (_playerPortretUI != null)
			Destroy(_playerPortretUI.gameObject);
	}
}
