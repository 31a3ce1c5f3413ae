/*
 * Component holding editor-assigned UI prefab references; GameResource loads it from the
 * GAME_RESOURCES asset.
 */
using UnityEngine;


public class GameResourceCollection:MonoBehaviour 
{
	public	PlayerPortretUI			playerPortretPrefab;

	public	LeagueWingsUI			leagueWingsPrefab;

	public	MultiplayerBattleTypeButtonUI		multiplayerBattleTypeButtonPrefab;
}
