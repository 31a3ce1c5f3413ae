using UnityEngine;

/// <summary> The arrow from a selected tower to the point it attacks; its art points along +x and is one unit long. </summary>
public class AttackArrow : CachedTransform
{
    public void Initialize(ElementType element)
    {
        Color color = ElementValues.GetColorByElement(element);
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].color = color;
        }
    }

    public void SetArrowTarget(Vector3 targetPosition)
    {
        SetActive(true);
        Vector3 direction = targetPosition - cachedTransform.position;
        direction.z = 0f;
        cachedTransform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        cachedTransform.localScale = new Vector3(direction.magnitude, 1f, 1f);
    }
}
