/*
 * Declares DefensiveTowerState with WAIT_SHOOT 0, UPDATE_DELAY 1 and RECOVERY 2.
 */
using UnityEngine;

public enum DefensiveTowerState
{
    WAIT_SHOOT,
    UPDATE_DELAY,
    RECOVERY
}
