/*
 * Base for UI components that adds to CachedTransform a RectTransform looked up on first use.
 */
using UnityEngine;

public class CachedRectTransform : CachedTransform
{
    private RectTransform _cachedRectTransform;

    /// <summary> This object's RectTransform, looked up once. </summary>
    public RectTransform cachedRectTransform
    {
        get
        {
            if (_cachedRectTransform == null)
            {
                // Null when the transform is not a RectTransform.
                _cachedRectTransform = transform as RectTransform;
            }
            return _cachedRectTransform;
        }
    }
}
