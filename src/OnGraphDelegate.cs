/*
 * Callback type that receives a single NavGraph and returns nothing.
 */
using Pathfinding;

public delegate void OnGraphDelegate(NavGraph graph);
