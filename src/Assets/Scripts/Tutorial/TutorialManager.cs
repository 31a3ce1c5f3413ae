/*
 * Owns tutorial progress in one shared instance, created lazily under a lock, and mirrors it in
 * PlayerPrefs under fixed keys plus keys suffixed with the level number. The constructor reads the
 * target battle index and the skill-tree flag. The section data, with stars, records and open
 * flags for each level, is built from prefs on first request and then cached. Winning a level
 * updates the cache and prefs, opens the next level, advances the target index, and reports the
 * result through the network manager when one exists.
 */
using UnityEngine;

using Battle.Runes;

namespace Tutorial
{
    public class TutorialManager
    {
		private const string		TUTORIAL_STEP_KEY = "tutorialStep";
		private const string		SKILL_TREE_STEP_KEY = "skillTreeStep";
		private const string 		LEVEL_COMPLITE_QUALITY = "tutorialLevelStars";
		private const string 		LEVEL_RECORD_KEY = "tutorialLevelRecord";


		public TutorialCollectionComponent	prefabResources;

		private CampaignSectionData		_tutorialCampaign;

        private static TutorialManager instance;

		private static object objectlock = new object();


        private TutorialManager ()
        {   
            prefabResources = Resources.Load<TutorialCollectionComponent>("TUTORIAL_RESOURCES");
			// PlayerPrefs.GetInt returns 0 for a missing key, so a new player starts at battle 0.
			targetTutorialBattleIndex = PlayerPrefs.GetInt (TUTORIAL_STEP_KEY);
			if (targetTutorialBattleIndex >= (int)TutorialProgressStep.COMPLITE) //last index 
				isBattlesStepComplite = true;
			isSkillTreeStepComplite = PlayerPrefsX.GetBool (SKILL_TREE_STEP_KEY);
        }


		public int targetTutorialBattleIndex { get; private set;}

        public bool isBattlesStepComplite { get; private set;}

        public bool isSkillTreeStepComplite { get; private set;}

		/// <summary>  Singletone realization.  </summary>
		public static TutorialManager Instance
		{
			get
			{
				lock(objectlock)
				{
					if(instance == null)
					{
						instance = new TutorialManager();
					}
					return instance;
				}
			}
		}

		public void SetTargetTutorialBattle(int newStep)
		{
			targetTutorialBattleIndex = newStep;
			// Also writes into the cached section, building it from prefs first if needed. Because
			// that build reads targetTutorialBattleIndex, the assignment above must come first.
			LocalLoadSectionProgress ().currentProgress = newStep;

			//save in prefs
			PlayerPrefs.SetInt (TUTORIAL_STEP_KEY, targetTutorialBattleIndex);

			if(targetTutorialBattleIndex >= (int)TutorialProgressStep.COMPLITE)
				isBattlesStepComplite = true;
		}

		public void SetSkillTreeSTepComplite()
		{
			isSkillTreeStepComplite = true;
			PlayerPrefsX.SetBool (SKILL_TREE_STEP_KEY, true);
		}

		public void ResetProgress()
		{
			// Only in builds with the debug flag: prefs and fields are cleared, then the section
			// is rebuilt, leaving only level 0 open because the target index is now 0.
			if(GameConstants.CLEAR_SAVE_METHODS_ON)
			{
				PlayerPrefs.SetInt(TUTORIAL_STEP_KEY, 0);
				PlayerPrefsX.SetBool (SKILL_TREE_STEP_KEY, false);
				targetTutorialBattleIndex = 0;
				isBattlesStepComplite = false;
				isSkillTreeStepComplite = false;

				for (int i = 0; i < (int)TutorialProgressStep.COMPLITE; i++)
				{
					PlayerPrefs.SetInt (LEVEL_COMPLITE_QUALITY + i, 0);
					PlayerPrefs.SetInt (LEVEL_RECORD_KEY + i, 0);
				}
				_tutorialCampaign = LoadTutorialSectionFromDisk ();
			}
		}

		#region Session Data LOGIC

		public void SavePlayerTutorialProgress(CampaignSectionData tutorialData)
		{
			// Only section 0 is accepted and cached; anything else is ignored.
			if (tutorialData == null || tutorialData.sectionID != 0)
				return;

			_tutorialCampaign = tutorialData;
			
			PlayerPrefs.SetInt (TUTORIAL_STEP_KEY, tutorialData.currentProgress);

			for (int i = 0; i < tutorialData.GetLevelCount(); i++)
			{
				PlayerPrefs.SetInt (LEVEL_COMPLITE_QUALITY + i, tutorialData.GetLevelData(i).compliteQuality);
				PlayerPrefs.SetInt (LEVEL_RECORD_KEY + i, tutorialData.GetLevelData(i).bestRecord);
			}
		}

		public CampaignSectionData LocalLoadSectionProgress()
		{
			if(_tutorialCampaign == null)
			{
				_tutorialCampaign = LoadTutorialSectionFromDisk();
			}

			return _tutorialCampaign;
		}			

		public void OnTutorialLevelEnd(bool isWin, int levelIndex, int starsCount, int battleTime)
		{
			if (isWin)
			{
				// A missing level returns early, which also skips the server message.
				LevelProgressData levelData = LocalLoadSectionProgress ().GetLevelData (levelIndex);
				if (levelData == null)
					return;
				
				levelData.compliteQuality = starsCount;
				//save in prefs
				PlayerPrefs.SetInt (LEVEL_COMPLITE_QUALITY + levelIndex, starsCount);

				// A record only replaces a smaller one, so the stored bestRecord never decreases.
				if (levelData.bestRecord < battleTime)
				{
					levelData.bestRecord = battleTime;
					//save in prefs
					PlayerPrefs.SetInt (LEVEL_RECORD_KEY + levelIndex, battleTime);
				}

				//open next level
				if (levelIndex < LocalLoadSectionProgress().GetLevelCount() - 1) 
				{
					// The next level is opened only in the cache. On a later load its flag is
					// rebuilt from the saved target index instead.
					LevelProgressData nextLevelData = LocalLoadSectionProgress ().GetLevelData (levelIndex + 1);
					LocalLoadSectionProgress ().currentProgress = targetTutorialBattleIndex;
					nextLevelData.isOpen = true;
				}
				// Max keeps the target from moving back on a replay. Winning level 1 with target 4
				// keeps 4, while winning level 4 moves it to 5.
				SetTargetTutorialBattle(Mathf.Max(levelIndex + 1, targetTutorialBattleIndex));  //save in prefs
			}

			//send to server
			if (isWin && MyNetwork.NetworkManager.Instance != null) 
			{
				// Sent only on a win, and only when a network manager instance exists.
				MyNetwork.ClientMessage.OnTutorialLevelCompliteMsg msg = new MyNetwork.ClientMessage.OnTutorialLevelCompliteMsg((byte)levelIndex, battleTime);
				MyNetwork.NetworkManager.Instance.SendClientMessage(msg);
			}
		}

		private CampaignSectionData LoadTutorialSectionFromDisk()
		{
			LevelProgressData[] levelsArray = new LevelProgressData[(int)TutorialProgressStep.COMPLITE];
			for (byte i = 0; i < (int)TutorialProgressStep.COMPLITE; i++) 
			{
				BattleType battleType = BattleType.CAPTURE; 
				// Only the PROTECT_BATTLE step is built as a PROTECT level; every other step is
				// CAPTURE.
				if (i == (int)TutorialProgressStep.PROTECT_BATTLE)
					battleType = BattleType.PROTECT;

				//level stars count
				int starsCount = PlayerPrefs.GetInt (LEVEL_COMPLITE_QUALITY + i);
				// Stored star counts above 4 are clamped to 4.
				if (starsCount > 4)
					starsCount = 4; //fix wrong data
				//level record
				int levelRecord = PlayerPrefs.GetInt(LEVEL_RECORD_KEY + i);
				// Levels up to and including the target index are open, so target 2 opens levels
				// 0, 1 and 2.
				levelsArray [i] = new LevelProgressData (i, battleType, (i <= targetTutorialBattleIndex), starsCount, levelRecord);
			}	

			return new CampaignSectionData((byte)CampaignSection.TUTORIAL, true, levelsArray, targetTutorialBattleIndex);
		}

		#endregion

    }
}
