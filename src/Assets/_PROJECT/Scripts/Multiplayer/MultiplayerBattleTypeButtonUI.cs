/*
 * A lobby button for one multiplayer battle type. InitializeBattleType picks an icon index from
 * the enum value and enables only the matching icon in each of two icon arrays, remembering them
 * as the white and highlighted icons. Start caches the CanvasGroup and starting position, rebuilds
 * both league wings and adds pointer entries to the background image: a click raises OnClickButton
 * with battleType, while enter and exit swap the two icons if updateOverState is set. Show and
 * Hide run fade coroutines by name and depend on the CanvasGroup found in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Multiplayer;

/// <summary>
/// UI for multiplayer battle type button, we use it on multiplayer lobby screen.
/// </summary>
public class MultiplayerBattleTypeButtonUI : CachedRectTransform, IRecreateUI<MultiplayerBattleTypeButtonUI>
{
    #region Events

    public delegate void OnClickButtonDelegate(BattleType battleType);
    public event OnClickButtonDelegate OnClickButton;
    
    #endregion
    
    #region Private fields

    [SerializeField] private Image _backgroundTriggImage;
    [SerializeField] private Sprite[] _activeImageSprites;
    [SerializeField] private Image _activeImage;

    [SerializeField] private Image[] _battleTypeIconsCustomize;
    [SerializeField] private Image[] _battleTypeIconsOvered;

    [SerializeField] private LeagueWingsUI _leftWing;
    [SerializeField] private LeagueWingsUI _rightWing;
    
    private GameObject _whiteBattleIcon;
    private GameObject _gradientColorBattleIcon;

    private CanvasGroup _canvasGroup;

    private int _iconIndex;
        
    #endregion

    #region Public fields

    public BattleType battleType;
    public Vector3 startLocalPosition { get; private set; }
    
    private Color _overColor = MyMathfUtils.HexToColor(0xFEF23A);

    public bool updateOverState = true;
    public bool isSelected { get; private set; }
    
    #endregion

    #region Public methods
    
    /// <summary>
    /// Whether value is true or false, the white icon is shown and the highlighted one hidden, so
    /// selecting or deselecting also clears any hover state.
    /// </summary>
    public void SetSelected(bool value)
    {
        isSelected = value;
        if(_activeImage != null) _activeImage.gameObject.SetActive(value);

        if (_whiteBattleIcon != null) _whiteBattleIcon.SetActive(true);
        if (_gradientColorBattleIcon != null) _gradientColorBattleIcon.SetActive(false);
    }
    
    public void InitializeBattleType(BattleType battleType)
    {
        this.battleType = battleType;
        // The enum value is used directly as an array index and clamped to the last sprite. For
        // example, a value of 5 with three sprites gives index 2.
        _iconIndex = (int)battleType;
        if (_iconIndex >= _activeImageSprites.Length)
            _iconIndex = _activeImageSprites.Length - 1;
        
        _activeImage.sprite = _activeImageSprites[_iconIndex];

        // Only the icon at _iconIndex stays active. If an array is shorter than the index, that
        // array's icon field keeps its earlier value.
        for (int i = 0; i < _battleTypeIconsCustomize.Length; i++)
        {
            if (i == _iconIndex) _whiteBattleIcon = _battleTypeIconsCustomize[i].gameObject;
            
            _battleTypeIconsCustomize[i].gameObject.SetActive(i == _iconIndex);
        }

        for (int i = 0; i < _battleTypeIconsOvered.Length; i++)
        {
            if (i == _iconIndex) _gradientColorBattleIcon = _battleTypeIconsOvered[i].gameObject;
            
            _battleTypeIconsOvered[i].gameObject.SetActive(i == _iconIndex);
        }
    }
    
    public void Hide()
    {
        // The opposite coroutine is stopped first so that only one fade drives alpha and position
        // at a time.
        StopCoroutine("IncreaceAlpha");
        StartCoroutine("DecreaceAlpha");
    }
    
    public void Show()
    {
        StopCoroutine("DecreaceAlpha");
        StartCoroutine("IncreaceAlpha");
    }

    IEnumerator IncreaceAlpha()
    {
        int targetAlpha = 1;
        while (_canvasGroup.alpha != targetAlpha)
        {
            // MoveTowards lands exactly on the target, so the inequality loop ends. At 3.5 per
            // second, a full fade-in takes about 0.29 s; the fade-out at 2.5 takes 0.4 s.
            float newAlpha = Mathf.MoveTowards(_canvasGroup.alpha, targetAlpha, 3.5f * Time.deltaTime);
            _canvasGroup.alpha = newAlpha;
            
            // The button slides down as it appears. At alpha 0 it sits 200 units above
            // startLocalPosition, at alpha 0.5 it is 100 above, and at alpha 1 it is back at the
            // start.
            cachedRectTransform.localPosition = startLocalPosition + (1 - newAlpha) * 200 * Vector3.up;
            
            yield return 0;
        }
    }

    IEnumerator DecreaceAlpha()
    {
        int targetAlpha = 0;
        while (_canvasGroup.alpha != targetAlpha)
        {
            float newAlpha = Mathf.MoveTowards(_canvasGroup.alpha, targetAlpha, 2.5f * Time.deltaTime);
            _canvasGroup.alpha = newAlpha;
            
            // This uses the same offset as the fade-in, so fading out lifts the button back up by
            // up to 200 units.
            cachedRectTransform.localPosition = startLocalPosition + (1 - newAlpha) * 200 * Vector3.up;
            
            yield return 0;
        }
    }
    
    #endregion

    #region IReacreateUI implementation

    public MultiplayerBattleTypeButtonUI RecreateUI()
    {
        MultiplayerBattleTypeButtonUI tempPrefab = GameResource.Instance.prefabsCollection.multiplayerBattleTypeButtonPrefab;
        MultiplayerBattleTypeButtonUI newUI = null;
        if (tempPrefab != null)
        {
            newUI = Instantiate<MultiplayerBattleTypeButtonUI>(tempPrefab);
            
            newUI.cachedRectTransform.SetParent(cachedRectTransform.parent);
            newUI.cachedRectTransform.localPosition = cachedRectTransform.localPosition;
            newUI.cachedRectTransform.localScale = cachedRectTransform.localScale;
            
            // Only position, scale, parent and battleType carry over; the new instance still needs
            // InitializeBattleType for its icons.
            newUI.battleType = this.battleType;
        }
        // The old object is destroyed even when no prefab is set, in which case null is returned.
        Destroy(gameObject);
        return newUI;
    }

    #endregion
    
    public void SetLeague(MultiplayerRating leagueProgress)
    {
        // With null progress, both wings show league NONE and subleague 0.
        MultiplayerLeague league = MultiplayerLeague.NONE;
        byte subleague = 0;
		if (leagueProgress != null)
        {
            league = leagueProgress.league;
            subleague = leagueProgress.subleague;
        }
		if(_leftWing != null)
			_leftWing.SetLeague(league,subleague);
		if(_rightWing != null)
			_rightWing.SetLeague(league,subleague);
    }

    #region Private methods

    /// <summary>
    /// On mouse enter trigger, switch to the highlighted icon
    /// </summary>
    void OnMouseEnter()
    {
        // A selected button keeps its white icon on hover.
        if(isSelected)
            return;
        if(_whiteBattleIcon != null) _whiteBattleIcon.SetActive(false);
        if(_gradientColorBattleIcon != null) _gradientColorBattleIcon.SetActive(true);
    }
    
    // Use this for initialization
    void Start ()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        
        startLocalPosition = cachedRectTransform.localPosition;
		
		// The serialized wing references are replaced by the recreated instances, so later
		// SetLeague calls reach the new objects.
		_leftWing = _leftWing.RecreateUI();
		_rightWing = _rightWing.RecreateUI();
        
        // ------- Triggers ---------
        
        EventTrigger trigger = _backgroundTriggImage.gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry OnClickEvent = new EventTrigger.Entry();
        OnClickEvent.eventID = EventTriggerType.PointerClick;
        // The lambda reads battleType when the click happens, so a later change to the field is
        // what gets reported.
        OnClickEvent.callback.AddListener(
            (BaseEventData data) => { if (OnClickButton != null) OnClickButton(battleType); });
        
        trigger.triggers.Add(OnClickEvent);
        
        EventTrigger.Entry OnEnterEvent = new EventTrigger.Entry();
        OnEnterEvent.eventID = EventTriggerType.PointerEnter;
        OnEnterEvent.callback.AddListener(
            (BaseEventData data) => { if(updateOverState) OnMouseEnter(); });
        
        trigger.triggers.Add(OnEnterEvent);
        
        EventTrigger.Entry OnExitEvent = new EventTrigger.Entry();
        OnExitEvent.eventID = EventTriggerType.PointerExit;
        OnExitEvent.callback.AddListener(
            delegate(BaseEventData data)
            {
                // Exit restores the white icon only while updateOverState is true, which mirrors
                // the check on enter.
                if (updateOverState)
                {
                    if(_whiteBattleIcon != null) _whiteBattleIcon.SetActive(true);
                    if(_gradientColorBattleIcon != null) _gradientColorBattleIcon.SetActive(false);
                }
            });
        
        trigger.triggers.Add(OnExitEvent);
    }

    #endregion
}
