/*
 * A start button that swaps its sprite, text colour and shadow colour between disabled and enabled
 * states, with an extra hover colour. It raises the base OnClick on pointer-down while enabled,
 * using an EventTrigger built on its background at runtime for press, enter and exit.
 */
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuPlayButtonUI : OnClickedUIBehavion 
{
    //****FIELDS
    [SerializeField]
    private Sprite[] _buttonStatesSprite;
    [SerializeField]
    private Image _backgroundImage;
    [SerializeField]
    private Text _startTitleText;
    [SerializeField]
    private Color[] _textTitleColors;
    [SerializeField]
    private Color[] _textShadowsColor;
    private Shadow _textShadow;

    /// <summary>
    /// Starts false, so the button ignores input until SetInteractable(true) is called.
    /// </summary>
    public bool interactable { get; private set; }

    //****PUBLIC

    public void UpdateTextLanguage()
    {
        if(_startTitleText != null)
        {
            _startTitleText.text = LanguageManager.GetText("start_caps");
        }
    }
    public void SetInteractable(bool interactable)
    {
        this.interactable = interactable;
        _backgroundImage.sprite = interactable ? _buttonStatesSprite[1] : _buttonStatesSprite[0];
        _startTitleText.color = interactable ? _textTitleColors[1] : _textTitleColors[0];
        if(_textShadow != null)
        {
            _textShadow.effectColor = interactable ? _textShadowsColor[1] : _textShadowsColor[0];
        }
    }

    //****UNITY BEHAVIOUR
    private void Awake()
    {
        _textShadow = _startTitleText.GetComponent<Shadow>();
        UpdateTextLanguage();

        // Entries are read back by position, so press, enter and exit must stay added in this
        // order as 0, 1 and 2.
        EventTrigger trigger = _backgroundImage.gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(new EventTrigger.Entry() 
            { eventID = EventTriggerType.PointerDown, callback = new EventTrigger.TriggerEvent() });
        // Fires on pointer-down, not on release.
        trigger.triggers[0].callback.AddListener((data) => { if(interactable) { OnClick(); } });

        trigger.triggers.Add(new EventTrigger.Entry() 
            { eventID = EventTriggerType.PointerEnter, callback = new EventTrigger.TriggerEvent() });
        trigger.triggers[1].callback.AddListener((data) => 
        { 
            if(interactable) 
            { 
                _startTitleText.color = _textTitleColors[2]; 
                if(_textShadow != null) { _textShadow.effectColor = _textShadowsColor[2]; } 
            } 
        } );

        trigger.triggers.Add(new EventTrigger.Entry() 
            { eventID = EventTriggerType.PointerExit, callback = new EventTrigger.TriggerEvent() });
        // Exit restores the enabled colour, since hover only ever applies while interactable.
        trigger.triggers[2].callback.AddListener((data) => 
        { 
            if(interactable) 
            { 
                _startTitleText.color = _textTitleColors[1]; 
                if(_textShadow != null) { _textShadow.effectColor = _textShadowsColor[1]; } 
            } 
        } );
    }
}
