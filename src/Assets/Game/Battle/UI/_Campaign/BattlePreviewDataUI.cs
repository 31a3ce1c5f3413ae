/*
 * Rect-transform component whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class BattlePreviewDataUI : CachedRectTransform
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
