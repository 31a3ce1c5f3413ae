/// <summary>
/// House tower whose upgrade level is capped at 4. Its price and capacity tables hold five entries
/// each, and the last price is -1.
/// </summary>
public sealed class HouseTower : BaseTransformTower
{
	public static float[] LEVEL_UP_PRICE = new float[5] { 5f, 10f, 20f, 30f, -1f };

	public static float[] MAX_CAPACITY = new float[5] { 12f, 20f, 30f, 44f, 60f };

	public override void InitializeTower(Battle.InitializeData.TowerInitializeData initTower)
	{
		MaxUpgradeLevel = 4;
		base.InitializeTower(initTower);
	}

	public override TowerType GetTowerType()
	{
		return TowerType.HOUSE;
	}
}
