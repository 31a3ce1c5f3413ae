public static class SortingLayers
{
    private static readonly string[] _names = { "Default", "UnderTowers", "SortedObjects", "OverTowers", "UI" };

    /// <summary> The name of the sorting layer as the renderers know it. </summary>
    public static string SortingLayerName(SortingLayer sortingLayer)
    {
        return _names[(int)sortingLayer];
    }
}
