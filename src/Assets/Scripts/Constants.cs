/*
 * Shared compile-time constants and static flags for the client version, debug switches, battle
 * limits and object tag names.
 */
using UnityEngine;

public static class GameConstants
{
	//MUST BE UPDATED!
	public const byte	CLIENT_VERSION = 0;
	public const byte	CLIENT_SUBVERSION = 2;

	public const short	SKILL_TREE_VERSION = 0;


	/// <summary>
	/// These are static fields rather than const, so they can be switched at runtime.
	/// </summary>
	public static bool	DEBUG_METHODS_ON = false;
	public static bool	CLEAR_SAVE_METHODS_ON = false;
	public static bool	DEBUG_MANAGER_WORK = false;

	//GAMEPLAY
	public const int	MAX_INBATTLE_RUNES_COUNT = 6;
	public const float	SOLDIER_SQUAD_WAVES_DELAY = 0.7f;

	public const string	TOWER_TAG = "Tower";
	public const string CLICKED_TOWER_ELEMENT_TAG = "ClickedTowerElement";

	public static bool SEND_GOOGLE_ANALITICS = true;
}
