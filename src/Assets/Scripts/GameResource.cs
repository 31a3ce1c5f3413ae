/*
 * Lazily created singleton that loads the prefab collection and music collection from Resources on
 * first access and keeps them for later use.
 */
using UnityEngine;

using Tutorial;

public class GameResource 
{
	private static GameResource instance;

	private static object objectlock = new object();

	public	GameResourceCollection			prefabsCollection;

	public	MusicCollectionComponent		musicClipsCollection;


	private GameResource ()
	{   
		// Resources.Load returns null if no asset of this type is found under the name.
		prefabsCollection = Resources.Load<GameResourceCollection>("GAME_RESOURCES");

		musicClipsCollection = Resources.Load<MusicCollectionComponent>("MUSIC_COLLECTION");
	}
		

	#region Static methods

	/// <summary>  Singletone realization.  </summary>
	public static GameResource Instance
	{
		get
		{
			lock(objectlock)
			{
				if(instance == null)
				{
					instance = new GameResource();

				}
				return instance;
			}
		}
	}
	#endregion
}
