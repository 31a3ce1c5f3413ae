/*
 * EMPTY is 0, so it is the default value, followed by FIRE, TOXIC and DARK.
 */
using UnityEngine;

public enum ElementType
{
    EMPTY,
    FIRE,
    TOXIC,
    DARK
}
