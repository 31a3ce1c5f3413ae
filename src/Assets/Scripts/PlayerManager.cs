/*
 * Keeps the local player's profile in one shared instance, created lazily under a lock. The
 * profile holds the name, a level, experience and skill points set together from server data, the
 * skill trees, and one multiplayer rating per battle type. The first skill tree is restored from
 * PlayerPrefs at creation, or built from default branches, and is written back whenever slot 0 is
 * saved. Multiplayer availability is copied from TutorialManager's battles step once, when the
 * instance is created.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Utils;
using PlayerData;

using Battle;
using Battle.Runes;
using Battle.Tower;
using Battle.Notifications;
using Battle.InitializeData;

using SkillTree;
using Multiplayer;
using Tutorial;


public class PlayerManager 
{
	private const string FIRST_SKILL_TREE = "skillTree0";
	public const int MAX_LEVEL = 5;

	private static PlayerManager instance;

	private static object objectlock = new object();

	private int _level = 1;
	public bool isMultiplayerAvailable;

	public List<SkillTreeData> skillTrees;
	public byte selectedSkillTreeIndex;

	public string				playerName;
	public int					playerPortretID;

	private MultiplayerRating[] _leagueProgress;
	public byte			playerLeague;

	public List<Battle.Runes.Rune> runesToBattleList;

	private int _currentExp; //current expirience of the UPGRADE_LEVEL
	private int _availableSkillPoints; //sum of old and new skill points
	public BattlePlayerBonusValues currentSkillTreeBonuses;


	private PlayerManager ()
	{   
		playerName = "Unknown";

		SelectedElement = ElementType.FIRE;
		skillTrees =  new List<SkillTreeData>();
		runesToBattleList = new List<Rune>();

		// PlayerPrefsX stores ints, so each stored value is narrowed back to a byte. A null or
		// empty array falls through to a fresh default tree.
		int[] treeData = PlayerPrefsX.GetIntArray(FIRST_SKILL_TREE);
		if (treeData != null && treeData.Length > 0) 
		{
			byte[] bytesData = new byte[treeData.Length];
			for (int i = 0; i < bytesData.Length; i++)
			{
				bytesData [i] = (byte)treeData [i];
			}
			skillTrees.Add (new SkillTreeData (bytesData));
		} 
		else 
		{
			skillTrees.Add (new SkillTreeData (new AttackSkillBranch (), new RuneSkillBranch (), new DefenciveSkillBranch ()));
		}

		// Three slots are indexed by the battle type's numeric value, and SetMultiplayerRating
		// drops any rating whose type index is 3 or more.
		_leagueProgress = new MultiplayerRating[3];
		isMultiplayerAvailable = TutorialManager.Instance.isBattlesStepComplite;
	}

	public ElementType SelectedElement { get; private set;}

	#region Static methods

	/// <summary>  Singletone realization.  </summary>
	public static PlayerManager Instance
	{
		get
		{
			lock(objectlock)
			{
				if(instance == null)
				{
					instance = new PlayerManager();
				}
				return instance;
			}
		}
	}
	#endregion

	#region Public methods

	public MultiplayerRating GetPlayerLeagueProgress(BattleType battleType)
	{
		// RANDOM has no league slot and yields null. Other types index the array directly and
		// yield null until a rating has been set.
		if (battleType == BattleType.RANDOM)
			return null;

		return _leagueProgress [(int)battleType];
	}

	public void SetMultiplayerRating(MultiplayerRating rating)
	{
		if (rating == null)
			return;
		
		int index = (int)rating.battleType;
		// A negative type value passes this check and indexes the array directly.
		if (index < _leagueProgress.Length) 
		{
			_leagueProgress [index] = rating;
		}
	}

	public SkillTreeData GetSelectedSkillTree()
	{
		return GetSkillTreeDataByIndex (selectedSkillTreeIndex);
	}

	public SkillTreeData GetSkillTreeDataByIndex(int index)
	{
		if (index < 0 || index >= skillTrees.Count)
			return null;
		return skillTrees [index];
	}

	public int GetAvailableSkillPoints()
	{
		return _availableSkillPoints;
	}

	public void SaveLocalSkillTree(int index, SkillTreeData skillTree)
	{
		if (index < 0 || index >= skillTrees.Count)
			return;
		
		skillTrees[index] = skillTree;

		// Only slot 0 is persisted locally. Its bytes are widened to ints for PlayerPrefsX, the
		// reverse of the conversion in the constructor.
		if (index == 0) 
		{
			byte[] bytesData = skillTree.toByteArray ();
			int[] array = new int[bytesData.Length];
			for (int i = 0; i < bytesData.Length; i++)
			{
				array [i] = bytesData [i];
			}

			PlayerPrefsX.SetIntArray (FIRST_SKILL_TREE, array);
		}
	}

	#endregion

	public int 		GetLevel (ElementType element)
	{
		return _level;
	}

	public int 		GetCurrentExpirience (ElementType element)
	{
		return _currentExp;
	}
			
	public int 		GetNextLevelExpirience(ElementType element)
	{
		return GetLevelUpExpirienceCount (GetLevel (element));
	}

	public int		GetLevelUpExpirienceCount(int currLevel)
	{
		// Each level needs 10 more than the previous one: level 1 needs 110 and level 4 needs 140.
		return 100 + 10 * currLevel;
	}
		
	public bool IsMaxLevel(ElementType element)
	{
		return GetLevel (element) >= MAX_LEVEL;
	}

	/// <summary>
	/// Does nothing unless GameConstants.CLEAR_SAVE_METHODS_ON is set. Otherwise it writes level 1
	/// and experience 0 under keys suffixed with the element's number, and resets the in-memory
	/// values.
	/// </summary>
	public void ResetProgress (ElementType element)
	{
		//reset for debug
		if(GameConstants.CLEAR_SAVE_METHODS_ON)
		{
			PlayerPrefs.SetInt("level_" + (int)element, 1); //level
			PlayerPrefs.SetInt("exp_" + (int)element, 0);
			_level = 1;
			_currentExp = 0;
			Debug.Log ("REset" + GetLevel (element));
		}
	}
		
	//---------------- SERVER SYNCH --------------
	public void SetMainPlayerProgressData(MainPlayerProgressData levelData)
	{
		// All three values are overwritten together from server data, and a null levelData throws
		// here.
		_level = levelData.level;
		_currentExp = levelData.currentExp;
		_availableSkillPoints = levelData.availableSkillPoints;
	}

	//----------------- END SERVER SYNCH ---------------------
		
}
