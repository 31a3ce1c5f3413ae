/*
 * Shows or hides a mouse help panel and its two flickering highlights for the left and right
 * buttons, each of which can be toggled separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseTutorialHelpUI : CachedRectTransform
{
    [SerializeField]
    private Flickering _leftBtn = null;

    [SerializeField]
    private Flickering _rightBtn = null;

    public void SetVisibleLeftBtn(bool isVisible)
    {
        _leftBtn.gameObject.SetActive(isVisible);
    }

    public void SetVisibleRightBtn(bool isVisible)
    {
        _rightBtn.gameObject.SetActive(isVisible);
    }
    
    /// <summary>
    /// Turning the panel on or off also hides both button highlights, so a highlight must be
    /// enabled again after the panel is shown.
    /// </summary>
    public void SetActive(bool value)
    {
        gameObject.SetActive(value);

        SetVisibleLeftBtn(false);
        SetVisibleRightBtn(false);
    }
}
