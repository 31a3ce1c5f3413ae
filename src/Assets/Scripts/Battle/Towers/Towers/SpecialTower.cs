/// <summary>
/// Tower whose reported type is always SPECIAL; everything else is inherited.
/// </summary>
public class SpecialTower : BaseTower
{
	public override TowerType GetTowerType()
	{
		return TowerType.SPECIAL;
	}
}
