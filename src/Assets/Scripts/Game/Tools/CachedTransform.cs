/*
 * Base component that stores its Transform on first access and lets subclasses toggle their
 * GameObject.
 */
using UnityEngine;

public class CachedTransform : MonoBehaviour
{
    private Transform _cachedTransform;

    /// <summary> This object's transform, looked up once. </summary>
    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    public void SetActive(bool value)
    {
        // Hides or shows the whole GameObject, not just this component.
        gameObject.SetActive(value);
    }
}
