/*
 * Pool that hands each message a reference to itself, so messages can return themselves after
 * fading.
 */
using UnityEngine;

public class PopMessagePool : AutoInstantiatePool<PopBattleInformation>
{
	public override PopBattleInformation GetFromPool()
	{
		PopBattleInformation messageInstance = base.GetFromPool();
		messageInstance.SetPool(this);
		return messageInstance;
	}
}
