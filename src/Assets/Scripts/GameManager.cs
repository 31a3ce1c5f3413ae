/*
 * Lazily created singleton that switches Unity scenes by mapping GameScene values to scene names.
 * When a FoggingScreen exists, the load waits for its fade-complete event, and _targetSceneName
 * carries the chosen scene from ChangeScene to that callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager 
{
	private static GameManager 	instance;
	private static object		objectlock = new object();
	private string				_targetSceneName;


	private GameManager ()
	{   
	}

	#region Static methods

	/// <summary>  Singletone realization.  </summary>
	public static GameManager Instance
	{
		get
		{
			// The lock keeps concurrent first calls from creating two instances.
			lock(objectlock)
			{
				if(instance == null)
				{
					instance = new GameManager();

				}
				return instance;
			}
		}
	}

	#endregion

	public GameScene currentScene { get; private set;}

	public void ChangeScene(GameScene loadScene)
	{
		// Restores normal time so a paused or slowed scene does not carry into the next one.
		Time.timeScale = 1.0f;
		currentScene = loadScene;
		_targetSceneName = null;
		switch (loadScene) 
		{
		case GameScene.APP:
			_targetSceneName = "LoadingScene";
			break;
		case GameScene.MAIN_MENU:
			_targetSceneName = "MainMenuScene";
			break;
		case GameScene.BATTLE:
			_targetSceneName = "BattleScene";
			//fading background music befor change to battle
			if (SoundManager.initialized)
				SoundManager.StopAllMusic (0.5f);
			break;
		}

		// NONE and RECORDED_REPLAY have no case, so currentScene is still updated but no scene is
		// loaded.
		if (_targetSceneName == null)
			return;

		if (FoggingScreen.Instance != null) 
		{
			// Subscribes the loader, which runs once the fade finishes.
			FoggingScreen.Instance.OnFoggingComplite += ChangeSceneAfterFogging;
			FoggingScreen.Instance.BeginFogging ();
		} 
		else
		{
			SceneManager.LoadScene (_targetSceneName);
		}
	}

	private void ChangeSceneAfterFogging()
	{
		if(_targetSceneName != null)
			SceneManager.LoadScene (_targetSceneName);

		if (FoggingScreen.Instance != null) 
		{
			FoggingScreen.Instance.DeclineFogging ();
			// Unsubscribing keeps a later fade from loading this scene again.
			FoggingScreen.Instance.OnFoggingComplite -= ChangeSceneAfterFogging;
		}
	}
}

public enum GameScene
{
	NONE = 0,

	APP,
	MAIN_MENU,
	BATTLE,
	RECORDED_REPLAY
}

public enum BonusType
{
	NONE = 0,

	HEAL,
	EARTH_SQUAD_BONUS,
	FIRE_SQUAD_BONUS,
	AIR_SQUAD_BONUS,
	WATER_SQUAD_BONUS,
	SOLDIER_POWER_BONUS,
	DAMAGE_TOWER_BONUS,
	MAGIC_TOWER_BONUS,
	SOLDIER_SPEED
}
