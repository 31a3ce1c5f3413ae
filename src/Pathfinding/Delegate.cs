/*
 * Declares GetNextTargetDelegate, which maps a Path and the current position to an array of
 * Vector3 targets.
 */
using UnityEngine;
using Pathfinding;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
