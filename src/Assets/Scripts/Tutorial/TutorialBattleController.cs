/*
 * Runs a tutorial battle on top of the local battle controller. It replaces the second player with
 * a dark-element abstract-force opponent driven by an added SelectActionAI, disables tower
 * transforms and hides the player info and runes UI. Experience is granted only for a first win of
 * a level while connected to the server. At battle end it reports a fixed quality to
 * TutorialManager and, after a short delay, shows a result screen with next, restart or menu
 * buttons.
 */
using System.Collections;
using Battle;
using Battle.Controller;
using MyNetwork;
using UnityEngine;
using UnityEngine.Events;

namespace Tutorial
{
	public class TutorialBattleController : LocalBattleController
	{
		private int tutorialLevel;

		/// <summary>
		/// One reward per tutorial level, indexed by tutorialLevel; the seven entries match the
		/// nextLevel &lt; 7 check.
		/// </summary>
		private int[] _expRewards = new int[7] { 10, 10, 15, 15, 15, 20, 25 };

		protected SelectActionAI _enemyAI;

		protected Vector2 RUNE_UI_ANCHORE_POSITION = new Vector2(0f, 240f);

		protected override void Initialize(ILevelData levelData)
		{
			base.Initialize(levelData);
			byte enemyPlayerID = 3;
			_battlePlayers[1] = new BattlePlayer(enemyPlayerID, enemyPlayerID, ElementType.DARK, null);
			_battlePlayers[1].memberKind = BattleMemberKind.ABSTRACT_FORCE;
			IsAllowedTowerTransform = false;
			_enemyAI = base.gameObject.AddComponent<SelectActionAI>();
			BattlePlayerInformationUI playerInformation = _battleView.GetPlayerInformation(ControlledPlayerID);
			if (playerInformation != null)
			{
				playerInformation.SetActive(value: false);
			}
			_battleView.runesUI.SetActive(value: false);
		}

		protected override void Start()
		{
			base.Start();
			// The tutorial index is read after base.Start, so it is not yet set during Initialize.
			tutorialLevel = BattleManager.Instance.selectedTutorialIndex;
		}

		protected override int CalcExpReward(bool isWin)
		{
			int reward = 0;
			if (isWin && NetworkManager.Instance != null && NetworkManager.Instance.IsConnectedToServer)
			{
				// A level counts as passed once the target index is beyond it. For level 2, a
				// target of 3 or more gives a reward of 0.
				bool alreadyPassed = TutorialManager.Instance.targetTutorialBattleIndex >= tutorialLevel + 1;
				if (tutorialLevel >= 0 && tutorialLevel < _expRewards.Length)
				{
					reward = (alreadyPassed ? 0 : _expRewards[tutorialLevel]);
				}
			}
			return reward;
		}

		protected override void OnBattleEnd()
		{
			base.OnBattleEnd();
			bool isWin = controlledBattlePlayer.rewards.isWin;
			// Tutorial battles always report quality 4, and that value also sets the stars shown
			// on a win.
			byte quality = 4;
			controlledBattlePlayer.rewards.compliteQuality = quality;
			if (NetworkManager.Instance != null)
			{
				NetworkManager.Instance.LogEventGoogleAnalitics("BattleEvent", "EndBattle", "TutorialLevel" + tutorialLevel + ",win=" + isWin, isWin ? 1 : 0);
			}
			bool alreadyPassed = TutorialManager.Instance.targetTutorialBattleIndex >= tutorialLevel + 1;
			// Replays of a passed level earn no bonus experience.
			if (alreadyPassed)
			{
				controlledBattlePlayer.rewards.bonusExp = 0;
			}
			TutorialManager.Instance.OnTutorialLevelEnd(isWin, tutorialLevel, quality, (int)BattleTime);
			StartCoroutine(WaitBeforeShowResultUI());
		}

		private IEnumerator WaitBeforeShowResultUI()
		{
			yield return new WaitForSeconds(0.6f);
			// nextLevel is captured here for use by the next-button callback.
			int nextLevel = tutorialLevel + 1;
			_battleView.CreateBattleResult();
			if (_battleView.battleResult != null)
			{
				_battleView.battleResult.Initialize(controlledBattlePlayer, isLocalPlayer: true);
				bool isWin = controlledBattlePlayer.rewards.isWin;
				if (isWin)
				{
					_battleView.battleResult.ShowStars(controlledBattlePlayer.rewards.compliteQuality);
					_battleView.battleResult.InitializeNextBtn(1, delegate
					{
						// After the last level (index 6), the next button returns to the main menu
						// instead.
						if (nextLevel < 7)
						{
							BattleManager.Instance.StartTutorialBattle(nextLevel);
						}
						else
						{
							GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
						}
					});
				}
				else
				{
					_battleView.battleResult.InitializeRestartBtn(1, delegate
					{
						BattleManager.Instance.StartTutorialBattle(tutorialLevel);
					});
				}
				// The menu button appears only once the player's target tutorial index is above 0.
				if (TutorialManager.Instance.targetTutorialBattleIndex > 0)
				{
					_battleView.battleResult.InitializeMenuBtn(-1, delegate
					{
						GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
					});
				}
			}
		}
	}
}
