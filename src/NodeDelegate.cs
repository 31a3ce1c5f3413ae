/*
 * Callback type that receives a single GraphNode and returns nothing.
 */
using Pathfinding;

public delegate void NodeDelegate(GraphNode node);
