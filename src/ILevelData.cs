/*
 * A level contract that returns a background map ID as a short, plus arrays of tower data and
 * squad path data.
 */
using Battle.InitializeData;

public interface ILevelData
{
    short GetBackgroundMapID();

    TowerInitializeData[] GetTowersInitializeData();

    SquadPathData[] GetSquadPathData();
}
