
namespace MainMenu
{
	public class MainMenuModel
	{
		private static MainMenuModel instance;
		public MainMenuKind targetManuAfterLoading;
		public PopWindowKind targetPopWindowAfterLoading;
		/// <summary>
		/// Целевая секция создания компании,после загрузки
		/// </summary>
		public byte campaignSectionAfterLoading;

		public bool isSearchingMultiplayerBattle;

		private static object objectlock = new object();
		
		private MainMenuModel()
		{
			
		}
		
		/// <summary>
		/// Метод выполняется при открытии пункта главного меню: Компания/Мультиплеер/Опции
		/// </summary>
		/// <param name="menuKind"></param>
		public void SetSelectedMenuKind(MainMenuKind menuKind)
		{
			if (isSearchingMultiplayerBattle)
				return;
			if (activePopWindlowKind != PopWindowKind.NONE)
				SelectPopWindow(PopWindowKind.NONE);
			
			MainMenuKind oldKind = selectedMenu;
			this.selectedMenu = menuKind;
			this.targetManuAfterLoading = menuKind;
			if (this.OnChangeScene != null)
				this.OnChangeScene(oldKind, this.selectedMenu);
		}
		
		/// <summary>
		/// Метод выполняется при открытии всплывающего окна: Битвы/Карты/Юниты/Корабли
		/// </summary>
		/// <param name="kind"></param>
		public void SelectPopWindow(PopWindowKind kind)
		{
			if (isSearchingMultiplayerBattle)
				return;
			this.activePopWindlowKind = kind;
			if (this.OnChangePopWindow != null)
				this.OnChangePopWindow(kind);
		}

		/// <summary>
		/// Метод открывает пункт меню : Компания или Мультиплеер, а также всплывающее окно: Битвы, или любое другое, после 
		/// возвращении из любого места игры : Битвы/Загрузчика андроида/Загрузчика сцен/Сцены развертки кораблей
		/// </summary>
		public void ShowTargetMenuAfterLoading()
		{
			//Если целевой пункт главного меня не задан, то определяем цель.
			//Цель может быть Компания или Мультиплеер, зависит от того подключён ли игрок к серверу.
			if (targetManuAfterLoading == MainMenuKind.NONE)
			{
				if (PlayerManager.Instance.isMultiplayerAvailable && MyNetwork.NetworkManager.Instance != null && MyNetwork.NetworkManager.Instance.IsConnectedToServer)
					targetManuAfterLoading = MainMenuKind.MULTIPLAYER;
				else
					targetManuAfterLoading = MainMenuKind.CAMPAIGN;
			}
			SetSelectedMenuKind(targetManuAfterLoading);
			SelectPopWindow(targetPopWindowAfterLoading);
			targetPopWindowAfterLoading = PopWindowKind.NONE;
		}
		
		public delegate void OnChangeSceneDelegate(MainMenuKind oldSceneKind, MainMenuKind newSceneKind);
		public delegate void OnChangePopWindowDelegate(PopWindowKind selectedWindow);
		public event OnChangeSceneDelegate OnChangeScene;
		public event OnChangePopWindowDelegate OnChangePopWindow;

		public MainMenuKind selectedMenu { get; private set; } // текущая вкладка в главном меню

		public PopWindowKind activePopWindlowKind { get; private set; } // текущее всплывающее окно

		public bool isPopWindowVisible
		{
			get { return activePopWindlowKind != PopWindowKind.NONE; }
		}

		public static MainMenuModel Instance
		{
			get
			{
				lock (objectlock)
				{
					if (instance == null)
					{
						instance = new MainMenuModel();
					}
					return instance;
				}
			}
		}
	}
}
