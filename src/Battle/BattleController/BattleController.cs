using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle.Action;
using System;
using Battle.InitializeData;
using Battle.Squad;
using Battle.InputCommander;
using Battle.Runes;

namespace Battle.Controller
{
    /// <summary>
    /// Subclasses must implement the abstract command methods and OnSquadCameToTower; Awake, Start,
    /// Update and OnDestroy are virtual, and an override that skips the base Awake leaves the lists
    /// and the view uncreated, which the per-frame steps dereference.
    /// </summary>
    public abstract class BattleController : MonoBehaviour
    {
        /// <summary>
        /// Rune lookups by socket (GetPlayerRune) and the full-inventory check on clicking a field
        /// rune read this player's rune list; when it is null, GetPlayerRune returns null and the
        /// full check is skipped.
        /// </summary>
        public BattlePlayer controlledBattlePlayer;

        /// <summary>Идентификатор игрока которого мы ведем</summary>
        public byte ControlledPlayerID { get; protected set; }

        /// <summary>Общее время сражения</summary>
        public float BattleTime { get; private set; }

        /// <summary>Состояние сражения</summary>
        public BattleState State { get; private set; }

		/// <summary>Вид сражения</summary>
        public BattleType battleType { get; protected set; }

        /// <summary>Созданные башни на карте</summary>
        protected BaseTower[] _towers;

        /// <summary>Массив отрядов которы есть на карте</summary>
        protected List<AbstractSquad> _activeSquads;

        /// <summary>Противозображающие элементы есть на карте</summary>
        protected List<ElementalSettings> _elementsSettings;

        /// <summary>Снаряды которые сейчас летят по сцене</summary>
        protected List<BaseBullet> _bullets;

        /// <summary>Все игроки учавствующие в сражении</summary>
        protected BattlePlayer[] _battlePlayers;

        /// <summary>Игроки которые находятся в моем альянсе</summary>
        protected BattlePlayer[] _allyPlayers;

        /// <summary>
        /// Runes spawned on the field by ExecuteEmergenceRuneAction; UpdateEmergenceRunes ages them
        /// each frame and removes those that expire, and FindEmergenceRuneComponentByID ignores
        /// entries already marked destroyed.
        /// </summary>
        protected List<EmergenceRuneComponent> _emergenceRunes;

        /// <summary>
        /// Parent object named TOWERS, created in InitializeTowers; towers found in the scene,
        /// newly created towers and replacement towers are all parented under it.
        /// </summary>
        protected Transform _towerContainerTransform;

        /// <summary> Настройка указывает, разрешено ли башне трансформироваться по умолчанию, потом можно менять </summary>
        public bool IsAllowedTowerTransform { get; protected set; }

        /// <summary>Указывает количество солдат в башнях в виде цифр.</summary> 
        public bool IsHideTowerUpArraysSetting { get; protected set; }

        /// <summary>
        /// Set only by Surrender and never cleared in this class.
        /// </summary>
        public bool IsSurrender { get; private set; }

        /// <summary>
        /// Signature shared by the towers' TowerEvent and this controller's own event, so
        /// SendTowerEvent can be attached directly to each tower.
        /// </summary>
        public delegate void OnTowerEventDelegate(TowerEventType mouseEvent, BaseTower targetTower);

        /// <summary>
        /// Every tower's TowerEvent is hooked to SendTowerEvent, which re-raises it here, so a
        /// subscriber hears events from all towers, including ones swapped in by
        /// ReplaceTowerToAnotherType, through this single event.
        /// </summary>
        public event OnTowerEventDelegate OnTowerEvent;

        /// <summary>
        /// Created in Awake; most UI calls in this class use it without a null check, only
        /// OnBattleEnd and ChangeBattleState guard against null.
        /// </summary>
        protected BattleView _battleView;

        private bool _alwaysShowRuneValues = false;
        private Transform _canvasRectTransform = null;

        /// <summary>
        /// Created by InitializeInputControllers and initialized with ControlledPlayerID, so that
        /// ID must already be set when the method runs.
        /// </summary>
        protected BattleInputCommander _inputCommander;
        /// <summary>
        /// Built by InitializeSquadPaths with every level path and, for two-way paths, a reversed
        /// copy; it stays null when the level gives no path data, and both FindPath overloads then
        /// return null.
        /// </summary>
        private LinkedList<TowerPath> _pathsList;


        /// <summary>
        /// Linear search of _battlePlayers by playerId; returns null when the array is not set or
        /// no player matches, and with duplicate IDs the first match wins.
        /// </summary>
        public BattlePlayerBonusValues GetPlayerBonuses(byte playerID)
        {
            if (_battlePlayers == null) return null;
            for (int i = 0; i < _battlePlayers.Length; i++)
            {
                if (_battlePlayers[i] != null && _battlePlayers[i].playerId == playerID)
                {
                    return _battlePlayers[i].battleBonusValues;
                }
            }

            return null;
        }

        /// <summary>
        /// Same linear search as GetPlayerBonuses but returns the player itself; null entries are
        /// skipped and no match gives null.
        /// </summary>
        public BattlePlayer GetBattlePlayer(byte id)
        {
            if (_battlePlayers == null) return null;
            for (int i = 0; i < _battlePlayers.Length; i++)
            {
                if (_battlePlayers[i] != null && _battlePlayers[i].playerId == id)
                {
                    return _battlePlayers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the stored array reference, so changes made by a caller to its elements affect
        /// the controller; it is null until a subclass assigns it.
        /// </summary>
        public BattlePlayer[] GetAllyPlayers()
        {
            return _allyPlayers;
        }

        #region Interface

        /// <summary>
        /// Подарить башню игроку targetPlayer
        /// </summary>
        /// <param name="targetPlayer"></param>
        /// <param name="tower"></param>
        /// <returns></returns>
        public abstract bool TryGiftTowerToPlayer(byte targetPlayer, BaseTransformTower tower);

        /// <summary>
        /// Отправить группу солдат из башни в башню
        /// </summary>
        /// <param name="controlledID">Идентификатор контроллера</param>
        /// <param name="sourceTowerID">Идентификатор группы, которая захватывает</param>
        /// <param name="targetTowerID">Уничтожаемая группа</param>
        /// <param name="soldiersCount">Количество солдат, которые нужно отправить</param>
        public abstract bool TrySendSquad(byte controlledID, byte sourceTowerID, byte targetTowerID, float soldiersCount);

        /// <summary>
        /// Отправить группу солдат из башни в башню
        /// </summary>
        /// <param name="controlledID">Идентификатор контроллера</param>
        /// <param name="sourceTowersID">Идентификаторы башен, которые захватывает</param>
        /// <param name="targetTowerID">Уничтожаемая группа</param>
        /// <param name="attackRatio">Процент относительно числа солдат</param>
        public abstract bool TrySendSquads(byte controlledID, byte[] sourceTowersID, byte targetTowerID, float attackRatio);

        /// <summary>
        /// Попробовать изменить уровень башни
        /// </summary>
        /// <param name="towerIndex">Идентификатор башни в масиве</param>
        /// <param name="level">На какой уровень увеличивать</param>
        public abstract bool TryLevelUpTower(byte towerIndex, int level);

        /// <summary>
        /// Попробовать изменить тип башни
        /// </summary>
        /// <param name="towerIndex">Идентификатор башни в масиве</param>
        /// <param name="newTowerType">На какой новый тип изменить</param>
        public abstract bool TryChangeTowerType(byte towerIndex, TowerType newTowerType);

        public abstract void TryCollectAltarRune(AltarTower tower);

        /// <summary>
        /// Включение/Выключение у защитной башни возможности стрелять на неограниченную дистанцию
        /// </summary>
        /// <param name="towerID">Идентификатор башни</param>
        /// <param name="isOn">Включить/Выключить</param>
        public abstract void SetDefenciveUltState(byte towerID, bool isOn);

        /// <summary>
        /// Получить тип элемента по идентифкатору игрока
        /// </summary>
        /// <param name="playerID">Идентификатор игрока</param>
        /// <returns>Тип элемента</returns>
        public abstract ElementType GetElementByPlayerID(byte playerID);

        #endregion

        #region Battle

        /// <summary>
        /// Является ли игрок playerInformation своим другом?
        /// </summary>
        /// <param name="playerInformation"></param>
        /// <returns></returns>
        public bool IsAlly(byte playerID1, byte playerID2)
        {
            // Both IDs are resolved to players first; an ID with no matching player gives null, so
            // the overload below reports false for it.
            BattlePlayer playerInformation = this.GetBattlePlayer(playerID1);
            BattlePlayer playerInformation2 = this.GetBattlePlayer(playerID2);
            return IsAlly(playerInformation, playerInformation2);
        }

        /// <summary>
        /// Появился отряд у башни
        /// </summary>
        /// <param name="squad">Отряд</param>
        protected abstract void OnSquadCameToTower(AbstractSquad squad);

        /// <summary>
        /// Проверить, является ли указанный игрок другом
        /// </summary>
        /// <param name="player1">Первый игрок</param>
        /// <param name="player2">Второй</param>
        /// <returns>Становится ли игроком согласно альянсу</returns>
        public bool IsAlly(BattlePlayer player1, BattlePlayer player2)
        {
            // A missing player is never an ally of anyone.
            if (player1 == null || player2 == null) return false;

            // Alliance is purely equal teamID, so a player always counts as an ally of itself.
            return player1.teamID == player2.teamID;
        }

		/// <summary>
		/// Capture battles show the power bar and use the capture music clip; every other battle
		/// type shows the central timer and uses the other clip. Music starts only if the chosen
		/// clip is assigned.
		/// </summary>
		public void OnBattleStartPlay() {
			// The loading UI is hidden only if the view reports it still shown, so repeated calls
			// do not hide it twice.
			if (!_battleView.isLoadingUIHided) 
				_battleView.HideLoadingUI();

            AudioClip music = null;
			if (battleType == BattleType.CAPTURE) {
                _battleView.SetVisiblePowerBarUI(true);
                music = GameResource.Instance.musicClipsCollection.battleCaptureMusic;
			} else {
				_battleView.SetVisibleCentralLevelTimer(true);
                music = GameResource.Instance.musicClipsCollection.battleTDMusic;
			}

            if(music != null)
            {
                SoundManager.PlayMusic(music, 1f, true, false);
            }
		}

		#endregion

		#region Search

		/// <summary>
		/// Получить атаку отрядов, которая выбрана на данный момент
		/// </summary>
		/// <returns>Атака отрядов</returns>
		public float GetAttackRatio()
		{
			// Maps the selected button index to a fraction of soldiers: index 0 gives (0+1)*0.25 =
			// 0.25, index 1 gives 0.5, index 3 gives 1.0.
			return (_battleView.selectedAttackRatioButton + 1) * 0.25f;
		}

        public bool IsSelectingRuneTarget()
        {
            return _battleView.runesUI.selectingRuneTarget;
        }

		/// <summary>
		/// Returns UNKNOWN when the view has no information panel for the controlled player;
		/// otherwise the type of the rune on the button in the currently selected socket.
		/// </summary>
		public RuneType GetSelectedRuneType()
		{
            RuneType runeType = RuneType.UNKNOWN;
            BattlePlayerInformationUI playerInformation = _battleView.GetPlayerInformation(ControlledPlayerID);
            if (playerInformation != null)
            {
                RuneButtonUI runeButton = playerInformation.GetRuneButton(_battleView.runesUI.selectedRuneSocketID);
                runeType = runeButton.rune.runeType;
            }

            return runeType;
		}

		/// <summary>
		/// Targeting mode is cancelled first in every case, so a click on no tower or outside the
		/// PLAY state ends targeting without applying the rune.
		/// </summary>
		public void SelectRuneTarget(BaseTower tower)
		{
			_battleView.runesUI.CancelSelecting();
	
			if (tower != null && State == BattleState.PLAY)
			{
				BattlePlayerInformationUI playerInformation = _battleView.GetPlayerInformation(ControlledPlayerID);
				if (playerInformation != null)
				{
					RuneButtonUI runeButton = playerInformation.GetRuneButton(_battleView.runesUI.selectedRuneSocketID);
					if (runeButton != null)
					{
						// Hides the rune button image for half a second as feedback before the
						// rune is applied.
						runeButton.HideImageForTime(0.5f);
					}
				}
	
				// Passes the tower's UniqueID, which FindTowerByID treats as the tower's position
				// in _towers, together with the selected socket.
				ApplyRuneTarget(tower.UniqueID, _battleView.runesUI.selectedRuneSocketID);
			}
		}

        /// <summary>
        /// The base version only shows visuals: for DEAL_DAMAGE and DESTROY_LEVEL runes aimed at a
        /// tower with MAGIC_PROTECT it turns on the shield effect; it changes no battle state. Both
        /// the tower and the rune in that socket of the controlled player must exist.
        /// </summary>
        public virtual void ApplyRuneTarget(byte towerID, byte runeID)
        {
            BaseTower tower = FindTowerByID(towerID);
            Rune rune = this.GetPlayerRune(runeID);
            if (tower != null && rune != null)
            {
                if (rune.runeType == RuneType.DEAL_DAMAGE || rune.runeType == RuneType.DESTROY_LEVEL)
                {
                    if (tower.ContainsEffect(TowerEffectType.MAGIC_PROTECT))
                    {
                        tower.SetVisibleProtectShieldEffect(true); // показывем только щит магической защиты
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of the bullets still in flight; bullets removed by UpdateBulletState are
        /// no longer found.
        /// </summary>
        public BaseBullet FindBulletByID(int bulletID)
        {
            foreach (var bullet in _bullets)
            {
                if (bullet.UniqueID == bulletID) return bullet;
            }
            return null;
        }

        /// <summary>
        /// A path from a tower to itself is never returned. Matching uses PathDirection.Equals, and
        /// the reversed entries added by InitializeSquadPaths let a two-way path be found from
        /// either end.
        /// </summary>
        public virtual TowerPath FindPath(PathDirection direction)
        {
            if (_pathsList == null || direction == null || direction.sourceTowerID == direction.targetTowerID) return null;

            foreach (TowerPath path in _pathsList)
            {
                if (path.direction.Equals(direction)) return path;
            }

            return null;
        }

        /// <summary>
        /// Same search as the PathDirection overload but compares source and target tower IDs
        /// directly.
        /// </summary>
        public virtual TowerPath FindPath(byte source, byte target)
        {
            if (_pathsList == null || source == target) return null;

            foreach (TowerPath path in _pathsList)
            {
                if (path.direction.sourceTowerID == source && path.direction.targetTowerID == target) return path;
            }

            return null;
        }

        /// <summary>
        /// Получить башню по ее уникальному номеру в сцене
        /// </summary>
        /// <param name="id">Идентификатор башни в масиве башен</param>
        /// <returns>Найденная башня</returns>
        public BaseTower FindTowerByID(int id)
        {
            // The id is a position in _towers; anything outside 0 to Length-1 gives null instead
            // of an index exception.
            if (id < 0 || id >= _towers.Length) return null;

            return _towers[id];
        }

        /// <summary>
        /// Returns null both when no tower is at that position and when the tower there is not of
        /// type T.
        /// </summary>
        public T FindTowerByID<T>(int id) where T : BaseTower
        {
            BaseTower tower = FindTowerByID(id);
            if (tower != null && tower is T)
            {
                return (T)tower;
            }

            return null;
        }

        /// <summary>
        /// Получить структуру отряд по его уникальному номеру
        /// </summary>
        /// <param name="id">Идентификатор отряда</param>
        /// <returns>Найденный отряд</returns>
        public AbstractSquad FindSquadByID(int id)
        {
            // Linear search of squads still in _activeSquads; a squad removed by
            // CheckSquadsPosition is no longer found.
            for (int i = 0; i < _activeSquads.Count; i++)
            {
                if (_activeSquads[i].UniqueID == id)
                {
                    return _activeSquads[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Unity's Rect.Contains with a Vector3 tests only x and y, so the tower's depth does not
        /// matter; the result is a new array in _towers order.
        /// </summary>
        public BaseTower[] GetTowersInRect(Rect rect)
        {
            List<BaseTower> towers = new List<BaseTower>();
            foreach (var tower in _towers)
            {
                if (rect.Contains(tower.cachedTransform.position))
                { 
                    towers.Add(tower);
                }
            }
            return towers.ToArray();
        }
        
        /// <summary>
        /// Returns the internal array itself; ReplaceTowerToAnotherType writes into it, so a caller
        /// holding it sees replacements.
        /// </summary>
        public BaseTower[] GetTowers()
        {
            return _towers;
        }

        /// <summary>
        /// The base version only raises the flag; subclasses may add the actual surrender handling.
        /// </summary>
        public virtual void Surrender()
        {
            IsSurrender = true;
        }

        #endregion

        #region SpherePosition

        /// <summary>
        /// Tests each squad against an axis-aligned ellipse in x and y, with half-width radius and
        /// half-height radius*ellipticity; z is ignored.
        /// </summary>
        public AbstractSquad[] GetSquadsInRadius(Vector3 center, float radius, float ellipticity)
        {
            // x and y hold the squared semi-axes; e.g. radius 2 and ellipticity 0.5 give x = 4 and
            // y = 1.
            float x = radius * radius;
            float y = x * ellipticity * ellipticity;
           
            List<AbstractSquad> squadList = new List<AbstractSquad>();
            for (int i = 0; i < _activeSquads.Count; i++)
            {
                Vector3 pos = _activeSquads[i].cachedTransform.position;
                float deltaX = pos.x - center.x;
                float deltaY = pos.y - center.y;
                // With x = 4 and y = 1, a squad at dx 1, dy 0.8 scores 0.25 + 0.64 = 0.89 and is
                // included, while one at dx 0, dy 1.2 scores 1.44 and is not; a score of exactly 1
                // lies on the edge and counts.
                float range = deltaX * deltaX / x + deltaY * deltaY / y;
                if (range <= 1)
                {
                    squadList.Add(_activeSquads[i]);
                }
            }

            return squadList.ToArray();
        }

        #endregion

        #region Runes

        /// <summary>
        /// Treats runeID as an index into the controlled player's rune list; no controlled player
        /// or an index past the end gives null.
        /// </summary>
        protected Rune GetPlayerRune(byte runeID)
        {
            if (this.controlledBattlePlayer == null || runeID < 0 || runeID >= this.controlledBattlePlayer.runes.Count) return null;

            return this.controlledBattlePlayer.runes[runeID];
        }

        #endregion
        
        #region Initalize

        /// <summary>
        /// Resets IsAllowedTowerTransform to true, then builds towers before paths.
        /// </summary>
        protected virtual void Initialize(ILevelData levelData)
        {
            this.IsAllowedTowerTransform = true;
           
            // Tower indices are fixed here, so anything that looks up towers by ID depends on this
            // having run.
            InitializeTowers(levelData.GetTowersInitializeData());
            InitializeSquadPaths(levelData.GetSquadPathData());
            
        }

        /// <summary>
        /// Desktop and mobile get different commander components, added to this controller's
        /// GameObject.
        /// </summary>
        protected virtual void InitializeInputControllers()
        {
            if (Application.isMobilePlatform)
            {
                _inputCommander = this.gameObject.AddComponent<MobileInputCommander>();
            }
            else
            {
                _inputCommander = this.gameObject.AddComponent<PCInputCommander>();
            }

            if (_inputCommander != null)
            {
                _inputCommander.Initialize(ControlledPlayerID);
            }
        }
        
        #endregion

        #region ManageObjects
        
        /// <summary>
        /// Runs before any other method here uses the lists or the view, so everything else depends
        /// on it.
        /// </summary>
        protected virtual void Awake()
        {
            // Registers this controller as the active battle before anything else is set up.
            BattleManager.Instance.ActiveBattle = this;
            // The pools prefab is loaded only when no pool singleton exists yet, so an existing
            // one is reused.
            if (SceneSingleton<BattlePoolsSingleton>.Instance == null)
            {
                GameObject.Instantiate(Resources.Load("BATTLE_POOLS"));
            }
            _activeSquads = new List<AbstractSquad>();
            _bullets = new List<BaseBullet>();
			_emergenceRunes = new List<EmergenceRuneComponent>();

            // The battle view is built from a prefab in Resources and added to the canvas.
            BattleView viewPrefab = Resources.Load<BattleView>("Battle/BattleViewCanvas");
			_battleView = GameObject.Instantiate<BattleView>(viewPrefab);
            _battleView.AddToCanvasGO(_battleView); // Добавялем на холст для отстройки curvedUI
            // Moved to the first sibling position, so in Unity UI it is drawn before, and
            // therefore under, its siblings.
            _battleView.transform.SetAsFirstSibling();
        }

        protected virtual void Start()
        {
           
        }
        
        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Swaps a transform tower for a new tower of the type in initializeData while keeping its
        /// slot, position and effects. The old tower is unhooked from SendTowerEvent before
        /// destruction so it raises no further events. Unity's Destroy only takes effect at the end
        /// of the frame, which is why the old tower's position, effects and UniqueID can still be
        /// read below.
        /// </summary>
        protected BaseTower ReplaceTowerToAnotherType(TowerInitializeData initializeData)
        {
            BaseTower prevTower = FindTowerByID<BaseTransformTower>(initializeData.towerID);
            if (prevTower != null)
            {
                prevTower.TowerEvent -= SendTowerEvent;
                GameObject.Destroy(prevTower.gameObject);
            }

            BaseTower newTower = BattleFactory.Instance.CreateTower(initializeData.GetTowerType());
            newTower.TowerEvent += SendTowerEvent;
            // The passed initialization data is modified in place: position and effects are taken
            // from the old tower before InitializeTower, so the new tower starts where the old one
            // stood with the same effects.
            initializeData.position = prevTower.cachedTransform.position;
            initializeData.towerEffects = prevTower.GetTowerEffects();
            newTower.cachedTransform.SetParent(this._towerContainerTransform);
            newTower.InitializeTower(initializeData);

            // The new tower takes the old tower's slot, so lookups by the same ID return it from
            // now on.
            _towers[prevTower.UniqueID] = newTower;

            return newTower;
        }
		
		/// <summary>
		/// The factory may return null, in which case nothing is initialized or hooked and null is
		/// returned.
		/// </summary>
		protected BaseTower CreateAndInitializeTower(TowerInitializeData towerInitData)
		{
			BaseTower tower = BattleFactory.Instance.CreateTower(towerInitData.GetTowerType());
			if (tower != null)
			{
				tower.InitializeTower(towerInitData);
				tower.cachedTransform.SetParent(this._towerContainerTransform);
                tower.TowerEvent += SendTowerEvent;
			}
			return tower;
		}

        #endregion
        
        #region InitalizeObjects

        /// <summary>
        /// Towers already placed in the scene come first in the array, followed by towers created
        /// from data, so a created tower's index is shifted by the number of scene towers. Null
        /// data entries are skipped and take no slot.
        /// </summary>
        private void InitializeTowers(TowerInitializeData[] towersInitData)
        {
            _towerContainerTransform = new GameObject("TOWERS").transform;
            List<BaseTower> towerList = new List<BaseTower>();
            BaseTower[] existingTowers = GameObject.FindObjectsOfType<BaseTower>();
            if (existingTowers != null && existingTowers.Length > 0) //позволяет разместить башни на сцене и создать для этого ID
            {
                towerList.AddRange(existingTowers);
                for (int i = 0; i < towerList.Count; i++)
                {
                    towerList[i].cachedTransform.SetParent(this._towerContainerTransform);
                    towerList[i].TowerEvent += SendTowerEvent;
                }
            }
            
            // Each created tower is initialized, parented and hooked by CreateAndInitializeTower;
            // a null result takes no slot.
            for (byte i = 0; i < towersInitData.Length; i++) {
                if (towersInitData[i] == null)
                    continue;

				BaseTower tower = CreateAndInitializeTower(towersInitData[i]);
                if (tower != null)
				{
					towerList.Add(tower);
				}
            }
            this._towers = towerList.ToArray();
        }

        /// <summary>
        /// Forwards a tower's event to the controller's event only when it has subscribers, so a
        /// battle without listeners raises nothing.
        /// </summary>
        private void SendTowerEvent(TowerEventType eventType, BaseTower tower)
        {
            if (this.OnTowerEvent != null)
            {
                this.OnTowerEvent(eventType, tower);
            }
        }


        /// <summary>
        /// Builds _pathsList from level data; null input is logged and leaves the list null, and
        /// null entries are skipped.
        /// </summary>
        private void InitializeSquadPaths(SquadPathData[] squadPathData)
        {
            if (squadPathData == null)
            {
                DebugManager.Log("squadPathData is null");
                return;
            }

            
            this._pathsList = new LinkedList<TowerPath>();

            for (int i = 0; i < squadPathData.Length; i++)
            {
                SquadPathData pathData = squadPathData[i];
                if (pathData == null) continue;

                TowerPath path = new TowerPath(pathData.pathDirection, pathData.nodes, pathData.pathLength);
                this._pathsList.AddLast(path);

                // A two-way path also gets a reversed entry; e.g. tower 2 to 5 with nodes A, B, C
                // adds 5 to 2 with nodes C, B, A and the same length.
                if (!pathData.isOneWayPath)
                {
                    // The nodes are copied before reversing so the forward path's array keeps its
                    // order.
                    Vector3[] inversePathNodes = new Vector3[pathData.nodes.Length];
                    Array.Copy(pathData.nodes, inversePathNodes, inversePathNodes.Length);
                    Array.Reverse(inversePathNodes);

                    PathDirection inverseDirection = new PathDirection(pathData.pathDirection.targetTowerID, pathData.pathDirection.sourceTowerID);
                    TowerPath inversePath = new TowerPath(inverseDirection, inversePathNodes, pathData.pathLength);
                    this._pathsList.AddLast(inversePath);
                }
            }
        }

        #endregion

        #region Fixed

        /// <summary>
        /// Runs in PLAY and in END, so bullets, squads and runes keep resolving after the battle
        /// ends; PAUSED and other states stop all of it.
        /// </summary>
        protected virtual void Update()
        {
            if (this.State == BattleState.PLAY || this.State == BattleState.END)
            {
                this.BattleTime += Time.deltaTime;
                UpdateEmergenceRunes();
                // Bullets are processed before squads are removed, so a hit in the same frame can
                // still find its target squad for the hit effect.
                UpdateBulletState();
                CheckSquadsPosition();
                UpdateTowerTimers();
                // Power is recounted after dead and arrived squads have been removed, so they are
                // not included.
                UpdateElementsPower();
                UpdateTowersUnderAttack();
			}
        }

        /// <summary>
        /// For capture battles the power bar is refreshed every frame, after Update has recounted
        /// the players' power.
        /// </summary>
        void LateUpdate() {
            if (battleType == BattleType.CAPTURE)
                _battleView.UpdateElementalsPowerBar(_battlePlayers);
        }

        #endregion

        #region Emergence Rune

        /// <summary>
        /// Обновление времени жизни руны
        /// </summary>
        private void UpdateEmergenceRunes()
        {
            // Expired runes are gathered first and removed after the loop, because removing while
            // indexing forward would skip entries; the list is created only when something
            // expires.
            List<EmergenceRuneComponent> removedRune = null;

            for (int i = 0; i < _emergenceRunes.Count; i++)
            {
                _emergenceRunes[i].UpdateAliveTime(Time.deltaTime);
                // A rune expires when its aliveTime drops below zero; exactly zero keeps it one
                // more frame.
                if (_emergenceRunes[i].aliveTime < 0)
                {
                    if (removedRune == null)
                        removedRune = new List<EmergenceRuneComponent>();
                    removedRune.Add(_emergenceRunes[i]);
                }
            }

            if (removedRune != null)
            {
                for (int i = 0; i < removedRune.Count; i++)
                {
                    _emergenceRunes.Remove(removedRune[i]);
                    removedRune[i].Destroy();
                }
            }
        }

        #endregion

        #region TowerUnderAttack

        /// <summary>Таймер проверки на башни под атакой</summary>
        private float _updateTowersUnderAttackTimer = 0f;

        /// <summary>
        /// Проверяем движутся ли на башню вражеские отряды
        /// </summary>
        private void UpdateTowersUnderAttack()
        {
            // Throttled to roughly three checks a second: at 60 fps with 1/60 s frames the timer
            // passes 0.33 after 20 frames and is reset to zero, any excess being discarded.
            _updateTowersUnderAttackTimer += Time.deltaTime;

            if (_updateTowersUnderAttackTimer > 0.33f)
            {
                _updateTowersUnderAttackTimer = 0f;

                List<BaseTower> underAttackTowers = new List<BaseTower>();

                foreach (var squad in _activeSquads)
                {
                    // IsAlly returns false for an unknown player ID, so squads of such players
                    // count as hostile here.
                    if (!IsAlly(ControlledPlayerID, squad.PlayerID))
                    {
                        BaseTower tower = FindTowerByID(squad.TargetTowerID);
                        if (tower != null)
                        {
                            // Only the controlled player's towers are collected, each at most once
                            // however many squads target it.
                            if (tower.PlayerID == ControlledPlayerID && underAttackTowers.Contains(tower) == false)
                            {
                                underAttackTowers.Add(tower);
                            }
                        }
                    }
                }

                // Every controlled tower gets its warning set on or off, so warnings clear once no
                // hostile squad is heading there.
                for (int i = 0; i < _towers.Length; i++)
                {
                    if (_towers[i].PlayerID == ControlledPlayerID)
                    {
                        _towers[i].SetWarningVisible(underAttackTowers.Contains(_towers[i]));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Ищем отряды которые уже дошли до своей цели и удаляем их.
        /// </summary>
        protected virtual void CheckSquadsPosition()
        {
            // Squads that are no longer alive are just removed; squads waiting in place trigger
            // OnSquadCameToTower and are then removed. Removal happens after the loop because a
            // List cannot change during foreach.
            List<AbstractSquad> destroyedSquads = new List<AbstractSquad>();
            
            foreach (var squad in _activeSquads)
            {
                if (!squad.IsAlive)
                {
                    destroyedSquads.Add(squad);
                }
                else if (squad.State == SquadState.WAIT_IN_PLACE)
                {
                    destroyedSquads.Add(squad);
                    // Called inside the foreach over _activeSquads, so an override must not add to
                    // or remove from _activeSquads here, or the loop throws
                    // InvalidOperationException.
                    OnSquadCameToTower(squad);
                }
            }

            foreach (var destroyedSquad in destroyedSquads)
            {
                _activeSquads.Remove(destroyedSquad);
                // The squad is dropped from the list before DestroySquad, so it is not found by ID
                // afterwards.
                destroyedSquad.DestroySquad();
            }
        }

        /// <summary>
        /// Empty per-frame hook for subclasses, called between squad checks and the power recount.
        /// </summary>
        protected virtual void UpdateTowerTimers() { }

        /// <summary>
        /// Bullets in HIT_TARGET are handed to OnBulletHitSquad and then removed from the list
        /// after the loop; the bullet object itself is sent back to the pool by OnBulletHitSquad,
        /// not here.
        /// </summary>
        private void UpdateBulletState()
        {
            List<BaseBullet> removingBullets = new List<BaseBullet>();
            for (int i = 0; i < _bullets.Count; i++)
            {
                if (_bullets[i].State == BaseBullet.BulletState.HIT_TARGET)
                {
                    removingBullets.Add(_bullets[i]);
                    OnBulletHitSquad(_bullets[i]);
                }
            }

            foreach (var removingBullet in removingBullets)
            {
                _bullets.Remove(removingBullet);
            }
        }

        /// <summary>
        /// Событие срабатывает, когда пуля коснулась цели.
        /// </summary>
        /// <param name="bullet">Пуля, которая коснулась.</param>
        protected virtual void OnBulletHitSquad(BaseBullet bullet)
        {
            // The bullet returns to its pool on a delay even when its target squad no longer
            // exists; the hit effect appears only if the squad is found.
            if (bullet == null) return;

            bullet.ReturnPoolWithDelay();
            AbstractSquad squad = this.FindSquadByID(bullet.TargetSquadID);
            if (squad != null)
            {
                PooledEffect hitEffect = SceneSingleton<BattlePoolsSingleton>.Instance.bulletHitEffectPool.GetFromPool();
                if (hitEffect != null)
                {
                    // The effect is parented to the squad so it follows it, placed at the squad's
                    // visual hit point and tinted with the bullet's element color.
                    hitEffect.cachedTransform.SetParent(squad.cachedTransform);
                    hitEffect.cachedTransform.position = squad.GetVisualHitPosition();
                    hitEffect.GetComponent<SortingRenderersOrder>().UpdateSpritesOrder();
                    hitEffect.SetStartColorForAllParticles(ElementValues.GetColorByElement(bullet.Element));
                }
            }
        }

        /// <summary>
        /// Экшон из одной башни в другую совершает атаку.
        /// </summary>
        /// <param name="attack">Модель атаки</param>
        protected void ExecuteAttackAction(AttackAction attack)
        {
            // Nothing happens when the action has no squad data or no path matches its direction;
            // otherwise a pooled squad is set up on the path and added to the active squads.
            if (attack.squadData == null) return;

            TowerPath path = this.FindPath(attack.squadData.pathDirection);
            if (path == null) return;

            AbstractSquad squad = this.InitializeSquad(attack.squadData, path);
            BattlePlayer player = this.GetBattlePlayer(attack.squadData.playerID);

            // A player whose memberKind is ABSTRACT_FORCE, or no player at all, does not count for
            // the viewer footprints.
            bool notBot = player != null && player.memberKind != BattleMemberKind.ABSTRACT_FORCE;
            bool showFootprints = GameSettings.SHOW_FOOTPRINTS_FOR_VIEWERS && ControlledPlayerID == BattleConstants.BATTLE_VIEWER_ID && notBot; // only to watchers

            // Footprints are never drawn on mobile; elsewhere they show for the controlled
            // player's own squads or, for a viewer, per the setting above.
            if (squad != null && !Application.isMobilePlatform)
            {
                if (squad.PlayerID == ControlledPlayerID || showFootprints)
                {
                    ElementType element = this.GetElementByPlayerID(attack.squadData.playerID);
                    StartCoroutine(ShowFootprints(path.nodes, element));
                }
            }
        }

        /// <summary>
        /// Returns null when data or path is missing or the pool has no squad; only an initialized
        /// squad is added to _activeSquads.
        /// </summary>
        private AbstractSquad InitializeSquad(SquadInitializeData squadData, TowerPath path)
        {
            if (squadData == null || path == null) return null;

			SoldierSquad squad = SceneSingleton<BattlePoolsSingleton>.Instance.GetSquad();
			if (squad != null)
			{
				squad.Initialize(squadData, path.nodes, path.pathLength);
				this._activeSquads.Add(squad);
			}

            return squad;
        }

        /// <summary>
        /// Draws several paths together so that they all reach their last node on the same step:
        /// the counter starts at the longest node count and falls by one every 0.04 s, and each
        /// path shows node length minus counter. With lengths 5 and 3: counter 5 shows node 0 of
        /// the first only, counter 3 shows node 2 and node 0, counter 1 shows node 4 and node 2.
        /// Null paths are skipped.
        /// </summary>
        protected IEnumerator ShowEnemyAttackPaths(ElementType element, TowerPath[] pathsArray)
        {
            int currentNodeFromTheEnd = 0;
            for (int i = 0; i < pathsArray.Length; i++)
            {
                if (pathsArray[i] == null)
                    continue;

                // Finds the longest path, which sets how many steps the animation takes.
                if (pathsArray[i].nodes.Length > currentNodeFromTheEnd) {
                    currentNodeFromTheEnd = pathsArray[i].nodes.Length;
                }
            }

            while (currentNodeFromTheEnd > 0)
            {
                for (int i = 0; i < pathsArray.Length; i++)
                {
                    if (pathsArray[i] == null)
                        continue;

                    int currentNode = pathsArray[i].nodes.Length - currentNodeFromTheEnd;

                    // A negative index means this shorter path has not started yet.
                    if (currentNode >= 0)
                    {
                        FootprintComponent footprint = FootprintInstantiatePool.Instance.GetFromPool();
                        footprint.ShowAndHide(ElementValues.GetColorByElement(element), 0);
                        footprint.cachedTransform.position = pathsArray[i].nodes[currentNode];
                    }
                }

                currentNodeFromTheEnd--;

                yield return new WaitForSeconds(0.04f);
            }
        }

        /// <summary>
        /// Lays one footprint per node in order, 0.05 s apart, so N nodes take about N*0.05 s; the
        /// coroutine runs on this component and stops if it is destroyed.
        /// </summary>
        private IEnumerator ShowFootprints(Vector3[] nodes, ElementType element)
        {
            int currentNode = 0;
            while (currentNode < nodes.Length)
            {
                FootprintComponent footprint = FootprintInstantiatePool.Instance.GetFromPool();
                footprint.cachedTransform.position = nodes[currentNode];
                footprint.ShowAndHide(ElementValues.GetColorByElement(element), 0);
                currentNode++;

                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// Выполнить выстрел защитной башнибашни
        /// </summary>
        /// <param name="shootData"></param>
        protected void ExecuteDefenciveShoot(DefensiveShootAction shootData)
        {
            // The tower is switched to RECOVERY even when the target squad is not found; the
            // bullet or ground effect and the pop-up need both tower and squad.
            DefensiveTower soldierTower = this.FindTowerByID<DefensiveTower>(shootData.towerID);
            if (soldierTower != null)
            {
                soldierTower.ChangeState(DefensiveTowerState.RECOVERY);
            }

            AbstractSquad squad = this.FindSquadByID(shootData.squadID);
            if (soldierTower != null && squad != null)
            {
                // A positive speed creates a real bullet that is tracked in _bullets; zero or less
                // shows only a ground-hit effect at the squad, tinted with the tower owner's
                // element.
                if (shootData.speed > 0)
                {
                    //Создает пулю и запускает ее, удаляет коллайдер у пули 
                    BaseBullet bullet = SceneSingleton<BattlePoolsSingleton>.Instance.GetBullet(shootData.element);
                    bullet.Initialize(shootData.bulletID, soldierTower.GetShootPosition(), squad, shootData.damage, shootData.speed);
                    this._bullets.Add(bullet);
                }
                else
                {
                    // эффект стрельбы по грунту
                    PooledEffect groundHitEffect = SceneSingleton<BattlePoolsSingleton>.Instance.defenciveGroundHitEffectPool.GetFromPool();
                    groundHitEffect.cachedTransform.position = squad.GetVisualHitPosition();

                    ElementType element = this.GetElementByPlayerID(soldierTower.PlayerID);
                    groundHitEffect.SetStartColorForAllParticles(ElementValues.GetColorByElement(element));

                    SortingRenderersOrder sortingRenderersOrder = groundHitEffect.GetComponent<SortingRenderersOrder>();
                    if (sortingRenderersOrder != null)
                    {
                        sortingRenderersOrder.UpdateSpritesOrder();
                    }
                }

                // The pop-up shows the shot's flags and damage in both branches.
                soldierTower.ShowShotDataPopInformation(shootData.flags, shootData.damage);
            }
        }

        /// <summary>
        /// Выполнить удар пули по отряду
        /// </summary>
        /// <param name="bulletHitAction"></param>
        protected void ExecuteBulletHitSquad(BulletHitSquadAction bulletHitAction)
        {
            // The squad check uses Unity's object bool conversion, which is false for null and for
            // destroyed objects.
            AbstractSquad squad = this.FindSquadByID(bulletHitAction.squadID);
            if (squad)
            {
                // The action carries the squad's remaining power, which is passed on as is.
                squad.OnBulletDamagingSquad(bulletHitAction.remainingPower);
            }
        }

        /// <summary>
        /// Ignored unless the tower at that ID is a transform tower; starts the timed
        /// transformation and sets the soldier count to the remaining power without the flag set.
        /// </summary>
        protected void ExecuteBeginTransformTower(BeginTransformTower transformAction)
        {
            BaseTransformTower tower = this.FindTowerByID<BaseTransformTower>(transformAction.towerID);
            if (tower != null)
            {
                tower.BeginTransformation(transformAction.targetTransformValues, transformAction.transformTime);
                tower.SetSoldierCount(transformAction.remainingPower, false);
            }
        }

        /// <summary>
        /// Экшион трансформации башни
        /// </summary>
        /// <param name="successTransform"></param>
        protected void ExecuteSuccessTransformTower(SuccessTransformTower successTransform)
        {
            // Applies at most one kind of change, in priority order: a different tower type
            // replaces the whole object, otherwise a different element is applied, otherwise a
            // different level. E.g. same type and element but level 3 instead of 2 calls
            // ChangeLevel(3); a type change with a new level relies on the replacement's
            // initialization data for the level.
            TowerInitializeData targetData = successTransform.targetTransformValues;
            if (targetData == null) return;

            BaseTransformTower tower = this.FindTowerByID<BaseTransformTower>(targetData.towerID);
            if (tower == null) return;

            ElementType element = this.GetElementByPlayerID(targetData.playerID);

            if (tower.GetTowerType() != targetData.GetTowerType())
            {
                // The replacement is already initialized from targetData; the steps below then run
                // on the new object.
                tower = (BaseTransformTower)this.ReplaceTowerToAnotherType(targetData);
            }
            else if (tower.Element != element)
            {
                tower.ChangeTowerElement(element);
            }
            else if (tower.Level != targetData.level)
            {
                tower.ChangeLevel(targetData.level);
            }
                
            // Values are updated, the transformation stopped and the completion effects shown on
            // whichever object now holds the slot.
            tower.UpdateTowerValues(targetData);
            tower.StopTransformation();
            tower.ShowCompliteTowerTransformEffects();
        }

        /// <summary>
        /// Команды включения неограниченной дистанции атаки защитной башни
        /// </summary>
        /// <param name="unlimitedStateMsg"></param>
        protected void ExecuteChangeDefenciveUnlimitedState(DefenciveUnlimitedRangeAction unlimitedStateMsg)
        {
            // The mode is changed only when it differs from the requested state, so repeated
            // identical messages do nothing.
            DefensiveTower towerObject = this.FindTowerByID<DefensiveTower>(unlimitedStateMsg.towerID);
            if (towerObject != null)
            {
                if (towerObject.isUnlimitedDistanceModeOn != unlimitedStateMsg.isUnlimitedRangeOn)
                {
                    towerObject.SetUnlimitedModeState(unlimitedStateMsg.isUnlimitedRangeOn);
                }
            }
        }

        /// <summary>
        /// Сбор фиолетового шара алтарем 
        /// </summary>
        /// <param name="collectAction"></param>
        protected virtual void ExecuteCollectRune(CollectRuneAction collectAction)
        {
			// position is where the collected rune's button animation starts; it stays Vector3.up
			// when neither an altar nor a field rune is found.
			Vector3 position = Vector3.up;
            if (collectAction.runeSource == RuneSourceType.ALTAR)
            {
				// For an altar, progress is reset to 0, the altar switches to PREPARE_SPELL and
				// the collect effect plays.
				AltarTower altar = this.FindTowerByID<AltarTower>(collectAction.altarID);
				if (altar != null)
                {
					position = altar.GetCollectRunePosition();
                    altar.SetRuneProgress(0);
					altar.SetAltarState(AltarState.PREPARE_SPELL);
					altar.ShowCollectRuneEffect();
                }
            }
            else if (collectAction.runeSource == RuneSourceType.EMERGENCE_RUNE)
            {
                // For a field rune, altarID carries the rune ID; the click handler is removed
                // before the component is destroyed so it cannot be clicked again.
                EmergenceRuneComponent runeComponent = this.FindEmergenceRuneComponentByID(collectAction.altarID);
                if (runeComponent != null)
                {
                    runeComponent.OnMouseDownEvent -= this.OnClickEmergenceComponent;
                    runeComponent.Destroy();
					position = runeComponent.transform.position;
                }
            }

            if(collectAction.rune != null)
            {
                BattlePlayerInformationUI playerInformation = _battleView.GetPlayerInformation(collectAction.playerID);
                BattlePlayer battlePlayer = GetBattlePlayer(collectAction.playerID);
                if (battlePlayer != null && battlePlayer.runes != null) {
                    // A rune is added only while the player has a free slot; when full it is
                    // silently dropped.
                    if (battlePlayer.runes.Count < battlePlayer.maxRuneCounts) {
                        // The new rune's slot index is the count before adding, so the button at
                        // that index belongs to the new rune.
                        int pos = battlePlayer.runes.Count;
                        battlePlayer.runes.Add(collectAction.rune);

                        if (playerInformation != null)
                        {
                            playerInformation.UpdateRunesUI(battlePlayer.runes, battlePlayer.battleBonusValues);

                            RuneButtonUI button = playerInformation.GetRuneButton(pos);
                            if (button != null)
                            {
                                button.SetRuneImageAtWorldPos(position);
                                // After the UI refresh the new button starts at the pickup world
                                // position and moves upward.
                                button.SetMoveDirectionAndSizeScale(Vector2.up);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Появление руны на поле
        /// </summary>
        protected void ExecuteEmergenceRuneAction(EmergenceRuneAction action)
        {
            // The field rune appears at the position in the action unless the given squad still
            // exists, in which case it appears at that squad's current position.
            EmergenceRuneComponent component = GameObject.Instantiate<EmergenceRuneComponent>(BattleFactory.Instance.resCollection.emergenceRuneComponent);
            if (component != null)
            {
                Vector3 pos = action.emergencyRune.position;
                AbstractSquad squad = this.FindSquadByID(action.squadID);
                if (squad != null)
                {
                    pos = squad.cachedTransform.position;
                }
                
                component.Initialize(action.emergencyRune, this.GetElementByPlayerID(action.emergencyRune.playerID));
                component.SetPosition(pos);
                // Hooked so a click reaches OnClickEmergenceComponent; ExecuteCollectRune removes
                // the hook.
                component.OnMouseDownEvent += OnClickEmergenceComponent;
                this._emergenceRunes.Add(component);

                if (SoundManager.initialized)
                {
                    SoundManager.PlaySound(GameResource.Instance.musicClipsCollection.dropRuneSFX, 0.3f);
                }
            }
        }

        /// <summary>
        /// Поиск контрола неожиданной руны
        /// </summary>
        /// <param name="runeID">Идентификатор этой руны</param>
        /// <returns></returns>
        protected EmergenceRuneComponent FindEmergenceRuneComponentByID(byte runeID)
        {
            // Returns the first matching rune that is not marked destroyed, or null.
            for (int i = 0; i < _emergenceRunes.Count; i++)
            {
                if (_emergenceRunes[i].isDestroyed) continue;
                if (_emergenceRunes[i].emergencyRune.runeID == runeID)
                {
                    return _emergenceRunes[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Событие срабатывает, по клику на руну которая появилась в поле.
        /// </summary>
        /// <param name="emergenceRune">Компонент руны, по которой кликнули.</param>
        private void OnClickEmergenceComponent(ClickedElement emergenceRune)
        {
            // Ignores clicks from other element types and from runes already destroyed.
            if (emergenceRune is EmergenceRuneComponent)
            {
                EmergenceRuneComponent component = emergenceRune as EmergenceRuneComponent;
                if (!component.isDestroyed)
                {
                    this.OnClickEmergenceRune(component);
                }
            }
        }

        /// <summary>
        /// Событие срабатывает, по клику на руну которая появилась в поле как обрабатывать клик игроком
        /// </summary>
        /// <param name="runeComponent">Компонент руны, по которой кликнули.</param>
        protected virtual void OnClickEmergenceRune(EmergenceRuneComponent runeComponent)
        {
            // The base version only shows the no-space message when the controlled player's rune
            // slots are full; it does not collect the rune.
            if (controlledBattlePlayer != null && controlledBattlePlayer.runes.Count >= controlledBattlePlayer.maxRuneCounts)
            {
                _battleView.runesUI.ShowNoPlaceForNewRune();
            }
        }

        /// <summary>
        /// Скрипт обработки применения любой руны,Первый запуск на башне.
        /// </summary>
        /// <param name="runeAction"></param>
        protected virtual void ExecuteRuneAction(UseRuneAction runeAction)
        {
			// Removes the used rune from the player, plays its effect on the tower, applies its
			// tower effect and adds any runes it creates.
			BattlePlayerInformationUI playerInformation = _battleView.GetPlayerInformation(runeAction.playerID);
			
            BattlePlayer battlePlayer = GetBattlePlayer(runeAction.playerID);
            Rune rune = null;
            // The rune is removed only if the socket index is in range and the rune there matches
            // the action's type and level; otherwise the inventory is left as is while the effects
            // below still run.
            if (battlePlayer != null && battlePlayer.runes != null && runeAction.runeSocketID < battlePlayer.runes.Count) {
                rune = battlePlayer.runes[runeAction.runeSocketID];
                if (rune.runeType == runeAction.runeType && rune.level == runeAction.level) {
                    battlePlayer.runes.Remove(rune);
                    if (playerInformation != null)
                    {
                        playerInformation.UpdateRunesUI(battlePlayer.runes, battlePlayer.battleBonusValues);
                    }
                }
            }

            GameObject applyEffect = BattleFactory.Instance.effectPrefabCollection.GetRuneApplyEffectPrefab(runeAction.runeType);
            BaseTower tower = this.FindTowerByID(runeAction.towerID);

            // Returns after the inventory change, so a used rune is still removed when its tower
            // is not found.
            if (tower == null)
                return;

            //Instantiate
            if (applyEffect != null)
            {
                GameObject effectGO = GameObject.Instantiate(applyEffect);
                // Passing false keeps the prefab's local transform, so the effect sits relative to
                // the tower.
                effectGO.transform.SetParent(tower.cachedTransform, false);

                // Only the CREATE_RUNE effect is tinted with the using player's element color.
                if (runeAction.runeType == RuneType.CREATE_RUNE)
                {
                    PooledEffect pooledEffect = effectGO.GetComponent<PooledEffect>();
                    ElementType element = this.GetElementByPlayerID(runeAction.playerID);

                    if (pooledEffect != null)
                    {
                        pooledEffect.SetStartColorForAllParticles(ElementValues.GetColorByElement(element));
                    }
                }
            }

            // A level-destroying rune also stops any transformation in progress on a transform
            // tower.
            if (runeAction.runeType == RuneType.DESTROY_LEVEL && tower is BaseTransformTower)
            {
                BaseTransformTower transformTower = tower as BaseTransformTower;
                if (transformTower.isTransformInProgress)
                {
                    transformTower.StopTransformation();
                }
            }

            if (runeAction.towerEffect != null)
            {
                //создаем и запускаем эффекты башен
                tower.SetOrCreateTowerEffect(runeAction.towerEffect);
            }

            if (runeAction.createdRunes != null)
            {
                List<RuneButtonUI> buttons = new List<RuneButtonUI>();
                // Without the player or its rune list the method returns here, skipping the
                // created runes and the use animation.
                if (battlePlayer == null || battlePlayer.runes == null) return;

                for (int i = 0; i < runeAction.createdRunes.Length; i++)
                {
                    // Each created rune's button index is the count before it is added, matching
                    // the slot the rune takes.
                    int pos = battlePlayer.runes.Count;
                    battlePlayer.runes.Add(runeAction.createdRunes[i]);

                    if (playerInformation != null)
                    {
                        RuneButtonUI button = playerInformation.GetRuneButton(pos);
                        if (button != null)
                        {
                            buttons.Add(button);
                        }
                    }
                }

                if (playerInformation != null)
                {
                    playerInformation.UpdateRunesUI(battlePlayer.runes, battlePlayer.battleBonusValues);
                }
                //для кнопок установить позиции и направления
                float deltaAngle = 60f;
                // Buttons fan out 60 degrees apart, centred on straight up: three buttons get
                // angles 60, 0 and -60, two get 30 and -30, one gets 0.
                float startAngle = (deltaAngle / 2f) * (buttons.Count - 1);
                for (int i = 0; i < buttons.Count; i++)
                {
                    // A positive angle around Vector3.forward turns up toward the left, so the
                    // first button goes up-left and the last up-right.
                    Quaternion quat = Quaternion.AngleAxis((startAngle - i * deltaAngle), Vector3.forward);
                    Vector3 direction = quat * Vector3.up;
                    float distance = 0.15f;
                    // Each button starts 0.16 above the tower plus 0.15 along its fan direction
                    // and then moves along that direction.
                    buttons[i].SetRuneImageAtWorldPos(tower.cachedTransform.position + (0.16f * Vector3.up) + distance * direction);
                    buttons[i].SetMoveDirectionAndSizeScale(direction.normalized);
                }
            }

            if (playerInformation != null)
            {
                playerInformation.UseRuneAnimation(new Rune(runeAction.runeType, runeAction.level));
            }
        }

        /// <summary>
        /// Recounts every frame from scratch: totals are zeroed, then each tower adds its soldier
        /// count and one to its owner's tower count, and each active squad adds its power. A player
        /// with towers of 10 and 5 soldiers and a squad of power 7 ends with totalPower 22 and
        /// towersCount 2. Towers and squads whose owner ID matches no player are not counted.
        /// </summary>
        private void UpdateElementsPower()
        {
            for (int i = 0; i < _battlePlayers.Length; i++)
            {
                if (_battlePlayers[i] != null)
                {
                    _battlePlayers[i].totalPower = 0f;
                    _battlePlayers[i].towersCount = 0;
                }
            }

            // Without towers the totals stay at zero and squads are not counted either.
            if (_towers == null) return;
            
            BaseTower tower = null;
            for (int i = 0; i < _towers.Length; i++)
            {
                tower = _towers[i];
                BattlePlayer player = GetBattlePlayer(tower.PlayerID);
                if (player != null)
                {
                    player.totalPower += tower.SoldierCount;
                    player.towersCount++;
                }
            }

            AbstractSquad squad = null;
            for (int i = 0; i < _activeSquads.Count; i++)
            {
                squad = _activeSquads[i];
                BattlePlayer player = GetBattlePlayer(squad.PlayerID);
                if (player != null)
                {
                    player.totalPower += squad.Power;
                }
            }
        }

        /// <summary>
        /// Завершение сражения
        /// </summary>
        protected virtual void OnBattleEnd()
        {
            // Stops music if the sound manager is ready, then enters END, destroys the remaining
            // field runes and hides the UI elements meant to go after battle.
            if (SoundManager.initialized)
            {
                SoundManager.StopAllMusic(1f);
            }

            // END keeps Update running, so squads and bullets already in motion still resolve.
            this.State = BattleState.END;

            //скрываем например руны которые так и не появились.
            for (int i = 0; i < _emergenceRunes.Count; i++)
            {
                _emergenceRunes[i].Destroy();
            }

            if (_battleView != null)
            {
                _battleView.HideUIElementsAfterEndBattle();
            }
        }

        /// <summary>
        /// Change battle state.
        /// </summary>
        /// <param name="newState">New state for battle</param>
        protected void ChangeBattleState(BattleState newState)
        {
            // Only PAUSED and PLAY change the view's pause display; any other state is just
            // stored.
            switch (newState)
            {
                case BattleState.PAUSED:
                    if (_battleView != null)
                    {
                        _battleView.SetIsPause(true);
                    }

                    break;
                case BattleState.PLAY:
                    if (_battleView != null)
                    {
                        _battleView.SetIsPause(false);
                    }

                    break;
            }

            // Storing PAUSED stops Update's per-frame steps, since they run only in PLAY and END.
            this.State = newState;
        }
    }
}
