/*
 * Lazily created singleton that also exposes static display flags, readable without creating the
 * instance.
 */
using UnityEngine;

public class GameSettings 
{
	/// <summary>
	/// Static fields, so any code can change them at runtime.
	/// </summary>
	public static bool ALWAYS_SHOW_TOWER_EFFECTS = true;

	public static bool SHOW_FOOTPRINTS_FOR_VIEWERS = true;

	private static GameSettings instance;

	private static object objectlock = new object();

	string TUTORIAL_STEP = "tutorialStep";

	public GameSettings ()
	{   
	}

	#region Static methods

	/// <summary>  Singletone realization.  </summary>
	public static GameSettings Instance
	{
		get
		{
			lock(objectlock)
			{
				if(instance == null)
				{
					instance = new GameSettings();

				}
				return instance;
			}
		}
	}

	#endregion
}
