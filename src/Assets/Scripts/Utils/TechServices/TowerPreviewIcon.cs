/*
 * Shows only the icon whose index matches the tower type and tints it with the color for the
 * element.
 */
using UnityEngine;

public class TowerPreviewIcon : MonoBehaviour 
{
    [SerializeField]
    private Color[] _iconColors;
    [SerializeField]
    private SpriteRenderer[] _iconsGO;

    public void Initialize(ElementType element, TowerType towerType)
    {
        // Elements beyond the palette reuse the last color; for example, element 5 with three
        // colors uses index 2.
        int elementIndex = Mathf.Clamp((int)element, 0, _iconColors.Length - 1);

        for (int iconIndex = 0; iconIndex < _iconsGO.Length; iconIndex++)
        {
            _iconsGO[iconIndex].gameObject.SetActive(iconIndex == (int)towerType);
            if (iconIndex == (int)towerType)
            {
                _iconsGO[iconIndex].color = _iconColors[elementIndex];
            }
        }
    }
}
