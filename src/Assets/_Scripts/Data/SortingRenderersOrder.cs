/*
 * Sorts child renderers by the object's height while keeping their authored order relative to each
 * other. Awake records each renderer's starting sortingOrder, and UpdateSpritesOrder adds those to
 * a shared base.
 */
using UnityEngine;

public class SortingRenderersOrder : CachedTransform
{
    public SortingLayer sortingLayer = SortingLayer.SORTED_OBJECTS;
    private Renderer[] _cachedRenderers;
    private int[] _startIndexes;
    public bool updateOnAwake = false;
    public int sortingOffset = 0;

    public void UpdateSpritesOrder()
    {
        if (_cachedRenderers == null)
            return;
        int orderBase = sortingOffset;
        // A zero offset means sorting by depth: at y = 1.5 the base is -15000, so a renderer
        // authored at order 2 gets -14998, and lower objects draw over higher ones.
        if (sortingOffset == 0)
            orderBase = (int)(-10000 * cachedTransform.position.y);
        for (int i = 0; i < _cachedRenderers.Length; i++)
        {
            if (_cachedRenderers[i].sortingLayerName.Equals(SortingLayers.SortingLayerName(sortingLayer)))
                _cachedRenderers[i].sortingOrder = orderBase + _startIndexes[i];
        }
    }

    void Awake()
    {
        _cachedRenderers = GetComponentsInChildren<Renderer>();

        _startIndexes = new int[_cachedRenderers.Length];
        for (int i = 0; i < _cachedRenderers.Length; i++)
        {
            _startIndexes[i] = _cachedRenderers[i].sortingOrder;
        }

        if (updateOnAwake)
            UpdateSpritesOrder();
    }
}
