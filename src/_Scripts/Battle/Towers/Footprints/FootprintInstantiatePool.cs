/*
 * The most recently awakened pool becomes the static Instance that footprints return to.
 */
using UnityEngine;

public class FootprintInstantiatePool : AutoInstantiatePool<FootprintComponent>
{
	public static FootprintInstantiatePool Instance;

	protected override void Awake()
	{
		Instance = this;
	}
}
