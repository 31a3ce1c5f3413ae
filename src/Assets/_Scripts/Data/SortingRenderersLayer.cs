/*
 * Puts every child renderer on the chosen sorting layer at Awake, and sets their sorting order
 * only when updateSortingOrder is on.
 */
using UnityEngine;

public class SortingRenderersLayer : CachedRenderers
{
    public SortingLayer sortingLayer;
    public bool updateSortingOrder = false;
    public int sortingOrder = 0;

    public void Awake()
    {
        UpdateLayerAndOrder();
    }

    public void UpdateLayerAndOrder()
    {
        // Renderers are looked up on each call, so children added later are covered.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = SortingLayers.SortingLayerName(sortingLayer);
            if (updateSortingOrder)
                renderers[i].sortingOrder = sortingOrder;
        }
    }
}
