/*
 * Callback type that receives a Progress value and returns nothing.
 */
using Pathfinding;

public delegate void OnScanStatus(Progress progress);
