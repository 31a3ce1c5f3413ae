/*
 * Drives one rune slot in the battle UI. Static helpers rebuild a list of slot buttons and fill
 * them from a rune list, and each button shows its rune's sprite and level stars, or hides them
 * when the slot is empty. A press raises OnMouseDown with the slot's byte id, but only while the
 * rune rests at its origin. Dragging moves the rune container under the scene canvas so it follows
 * the mouse. Afterwards Update glides it home, optionally pushed along a set direction while its
 * size eases to a target, and holding the pointer still over a rune for 0.5 s builds a tooltip
 * from RuneValues and the skill-tree bonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Battle.Runes;

public class RuneButtonUI : CachedRectTransform, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerDownHandler
{
    public const string SPECIAL_GREEN_COLOR_OPEN_TAG = "<color=#4be447>";
    public const float MAX_SIZE_TRANSFORM_SPEED_INSEC = 100f;

    public delegate void OnMouseDownDelegate( byte id );

    public event OnMouseDownDelegate OnMouseDown;

    [SerializeField]
    private Image _icon;
    [SerializeField]
    private RectTransform _runeContainerRectTransform;
    [SerializeField]
    private GameObject[] _levelStarsContainers;
    [SerializeField]
    private Sprite[] _runeSprites;
    [SerializeField]
    private Text _countText;

    public Rune rune;

    private const float RUNE_RETURN_SPEED = 2500f;
    private const float MOVE_DIRECTION_TIME = 0.4f;
    private Image _background;
    private byte _buttonID;

    private bool _isDragRune;
    private bool _isMoveToPosition;
    private Canvas _canvas;
    private Vector2 _moveDirection;

    private Vector3 _tooltipOffsetPos = new Vector3( 0f, 0.15f );

    private Vector2 _targetIconDeltaSize;

    private float _moveDirectionRatio;
    private bool _isMouseHover;
    private Vector3 _lastMouseHoverPosition;
    private float _mouseHoverTime;
    private bool _transformationIconSize;
    private float _treeBonusEffect;

    /// <summary>
    /// Set false whenever the container is placed by screen position, and set true by Update once
    /// the container sits at its origin with no drag; presses and tooltips both need it.
    /// </summary>
    private bool _availableToDrag;
    private string _countString;



    /// <summary> Destroys the old buttons and makes runesCount new ones from the prefab in the container </summary>
    public static List<RuneButtonUI> RecreateButtons( List<RuneButtonUI> oldButtons, RuneButtonUI prefab, RectTransform container, int runesCount )
    {
        if( oldButtons != null )
        {
            for( int i = 0; i < oldButtons.Count; i++ )
            {
                Destroy( oldButtons[i].gameObject );
            }
        }
        List<RuneButtonUI> buttons = new List<RuneButtonUI>();
        // Each id is the slot index cast to byte, so index 256 would wrap to id 0.
        for( int i = 0; i < runesCount; i++ )
        {
            RuneButtonUI button = Instantiate<RuneButtonUI>( prefab );
            button.cachedRectTransform.SetParent( container, false );
            button.SetID( (byte)i );
            buttons.Add( button );
        }
        return buttons;
    }

    /// <param name="bonusValues">Skill tree bonuses of the player, null: no bonuses</param>
    public static void UpdateButtons( List<RuneButtonUI> buttons, List<Rune> runes, Battle.BattlePlayerBonusValues bonusValues )
    {
        if( buttons == null )
        {
            return;
        }
        for( int i = 0; i < buttons.Count; i++ )
        {
            // Buttons past the end of runes, or every button when runes is null, get a null rune
            // and hide their container; the bonus is 0 without a rune or without bonus values.
            Rune rune = runes != null && i < runes.Count ? runes[i] : null;
            float bonus = rune != null && bonusValues != null ? bonusValues.GetRuneEffectBonus( rune.runeType ) : 0f;
            buttons[i].Initialize( rune, bonus );
        }
    }

    public void SetID( byte id )
    {
        _buttonID = id;
    }

    public void Initialize( Rune rune, float playerBonusEffect )
    {
        this.rune = rune;
        _treeBonusEffect = playerBonusEffect;
        if( rune != null )
        {
            _runeContainerRectTransform.gameObject.SetActive( true );
            _icon.sprite = GetRuneSprite( rune.runeType );
            // The loop leaves only the star container at the clamped level index active, so level
            // 2 shows container 2 and hides the rest.
            int starsContainerId = Mathf.Clamp( rune.level, 0, Rune.MAX_LEVEL );
            for( int i = 0; i < _levelStarsContainers.Length; i++ )
            {
                _levelStarsContainers[i].SetActive( i == starsContainerId );
            }
        }
        else
        {
            _runeContainerRectTransform.gameObject.SetActive( false );
        }

        UpdateVisibleRuneText();
    }

    public void HideImageForTime( float time )
    {
    }

    public void SetDrag( bool value )
    {
        _isDragRune = value;
        _isMoveToPosition = !value;

        if( value )
        {
            // Under the canvas the container can follow the mouse outside this button's rect;
            // releasing puts it back under the button at the origin.
            _runeContainerRectTransform.SetParent( _canvas.transform );
            _runeContainerRectTransform.SetSiblingIndex( 1 );
        }
        else
        {
            _runeContainerRectTransform.SetParent( cachedRectTransform );
            _runeContainerRectTransform.anchoredPosition = Vector2.zero;
        }

        UpdateVisibleRuneText();
    }

    public void SetVisibleCountText( bool isVisible )
    {
        if( _countText != null )
        {
            _countText.enabled = isVisible;
        }
    }

    public void SetCountText( string s )
    {
        // The raw string is kept so that a null count hides the label through
        // UpdateVisibleRuneText, while the Text itself gets an empty string.
        _countString = s;

        if( s == null )
        {
            s = string.Empty;
        }

        if( _countText != null )
        {
            _countText.text = s;
        }
    }

    private void Awake()
    {
        _background = GetComponent<Image>();
        // Dragging and placement convert through this canvas and its worldCamera, so a GameObject
        // named Canvas with a Canvas component must exist when the button wakes.
        _canvas = GameObject.Find( "Canvas" ).GetComponent<Canvas>();

        SetVisibleCountText( false );
    }

    private void UpdateVisibleRuneText()
    {
        bool isVisible = !_isDragRune && !_isMoveToPosition && _countString != null && rune != null;
        SetVisibleCountText( isVisible );
    }

    private void Update()
    {
        if( _availableToDrag && rune != null && _isMouseHover && TooltipUI.Instance != null )
        {
            // A squared distance under 0.01 means the mouse moved less than 0.1 pixel since the
            // last frame; movement pauses the timer without resetting it, and the timer resets
            // only on pointer enter or after a tooltip is shown.
            bool isSameMousePosition = ( Input.mousePosition - _lastMouseHoverPosition ).sqrMagnitude < 0.01f;

            if( !TooltipUI.Instance.IsActive && isSameMousePosition )
            {
                _mouseHoverTime += Time.deltaTime;

                if( _mouseHoverTime > 0.5f )
                {
                    _mouseHoverTime = 0f;
                    InitializeTooltip();
                }
            }
            _lastMouseHoverPosition = Input.mousePosition;
        }

        if( _transformationIconSize )
        {
            float curDelta = _runeContainerRectTransform.sizeDelta.x;
            float newDelta = _targetIconDeltaSize.x - curDelta;

            // Both axes change by the x difference; from 80 toward 120 at deltaTime 0.1 the step
            // is clamped to 10, so the size reaches 120 after four frames and snaps once within 2.
            if( Mathf.Abs( newDelta ) < 2f )
            {
                _transformationIconSize = false;
                _runeContainerRectTransform.sizeDelta = _targetIconDeltaSize;
            }
            else
            {
                newDelta = Mathf.Clamp( newDelta, -Time.deltaTime * MAX_SIZE_TRANSFORM_SPEED_INSEC, Time.deltaTime * MAX_SIZE_TRANSFORM_SPEED_INSEC );
                _runeContainerRectTransform.sizeDelta += new Vector2( newDelta, newDelta );
            }
        }

        if( _isDragRune )
        {
            SetRuneImageAtScreenPos( Input.mousePosition );
        }
        else if( _runeContainerRectTransform != null )
        {
            if( _runeContainerRectTransform.anchoredPosition.sqrMagnitude > 0f )
            {
                Vector2 newPos = Vector2.MoveTowards( _runeContainerRectTransform.anchoredPosition, Vector2.zero, RUNE_RETURN_SPEED * Time.deltaTime );
                // With no push left, the container returns straight to the origin at 2500 units
                // per second.
                if( _moveDirectionRatio <= 0f )
                {
                    _runeContainerRectTransform.anchoredPosition = newPos;
                }
                else
                {
                    // The ratio blends the pushed position with the straight return and falls from
                    // 1 to 0 over 0.4 s; at ratio 0.5 the new position lies halfway between the
                    // two.
                    _runeContainerRectTransform.anchoredPosition = ( _moveDirection * Time.deltaTime + _runeContainerRectTransform.anchoredPosition ) * _moveDirectionRatio + ( 1f - _moveDirectionRatio ) * newPos;
                    _moveDirectionRatio = Mathf.Clamp01( _moveDirectionRatio - Time.deltaTime / MOVE_DIRECTION_TIME );
                }
            }
            else
            {
                // Reaching the origin ends the return, makes the rune draggable again and lets its
                // count show.
                _isMoveToPosition = false;
                _availableToDrag = true;
                UpdateVisibleRuneText();
            }
        }
    }

    private IEnumerator ShowImageAfterTime( float time )
    {
        yield return new WaitForSeconds( time );
        if( rune != null )
        {
            _icon.enabled = true;
        }
    }

    private void InitializeTooltip()
    {
        if( rune == null )
        {
            return;
        }

        float defaultRunePower = RuneValues.GetDefaultValue( rune.runeType, rune.level );
        string descrString = RuneValues.GetRuneDescription( rune.runeType );
        // Attack speed buffs show the default value plus 1, so 0.2 is shown as 1.2.
        if( rune.runeType == RuneType.ATTACK_SPEED_BUFF )
        {
            defaultRunePower += 1f;
        }

        if( rune.runeType == RuneType.CREATE_RUNE )
        {
            // The first Format fills the base description; the localized bonus line is then
            // appended, and a second Format fills its placeholder with the bonus as a whole
            // percent, so 0.255 becomes 25 through the int cast.
            descrString = string.Format( descrString, defaultRunePower );
            if( _treeBonusEffect > 0f )
            {
                descrString += "\n" + LanguageManager.GetText( "runeDescription" + (int)rune.runeType + "_1" );
                descrString = string.Format( descrString, SPECIAL_GREEN_COLOR_OPEN_TAG + (int)( 100f * _treeBonusEffect ) + "</color>" );
            }
        }
        else if( rune.runeType == RuneType.DEAL_DAMAGE || rune.runeType == RuneType.DESTROY_LEVEL )
        {
            // Shown as a percentage capped at 100; a default of 0.3 with bonus 0.2 gives 100 × 0.3
            // × 1.2 = 36.
            float calculatedParameter = Mathf.Round( Math.Min( 100f * defaultRunePower * ( 1f + _treeBonusEffect ), 100f ) );
            if( _treeBonusEffect > 0f )
            {
                descrString = string.Format( descrString, SPECIAL_GREEN_COLOR_OPEN_TAG + calculatedParameter + "</color>" );
            }
            else
            {
                descrString = string.Format( descrString, calculatedParameter );
            }
        }
        else
        {
            // Other runes show the boosted value to one decimal, so 2.4 with bonus 0.1 gives 2.64,
            // shown as 2.6; any positive bonus colours it green.
            float calculatedParameter = (float)Math.Round( defaultRunePower * ( 1f + _treeBonusEffect ), 1 );
            if( _treeBonusEffect > 0f )
            {
                descrString = string.Format( descrString, SPECIAL_GREEN_COLOR_OPEN_TAG + calculatedParameter.ToString() + "</color>" );
            }
            else
            {
                descrString = string.Format( descrString, calculatedParameter.ToString() );
            }
        }


        TooltipUI.Instance.ShowTooltip( descrString );
        // The offset scales with the button height, so a height of 100 lifts the tooltip 0.15
        // units above the button's world position.
        TooltipUI.Instance.SetPosition( cachedRectTransform.position + _tooltipOffsetPos * cachedRectTransform.sizeDelta.y / 100f );
    }
    internal void SetRuneImageAtScreenPos( Vector3 position )
    {
        _availableToDrag = false;

        Vector2 pos;
        // Converting through the canvas camera keeps the container under the pointer on a
        // camera-space canvas, and any placement here blocks presses until the rune is back home.
        RectTransformUtility.ScreenPointToLocalPointInRectangle( _canvas.transform as RectTransform, position, _canvas.worldCamera, out pos );
        _runeContainerRectTransform.position = _canvas.transform.TransformPoint( pos );
    }

    internal void SetRuneImageAtWorldPos( Vector3 position )
    {
        // A rune placed from a world point is treated as travelling back, so its count stays
        // hidden until Update brings it to the origin.
        Vector2 p = _canvas.worldCamera.WorldToScreenPoint( position );
        SetRuneImageAtScreenPos( p );
        _isMoveToPosition = true;
        UpdateVisibleRuneText();
    }

    internal void SetMoveDirectionAndSizeScale( Vector2 moveVector )
    {
        // The push speed is 700 × moveVector / 0.4 = 1750 × moveVector units per second; it starts
        // at full weight and also starts the size easing.
        _moveDirection = 700f * moveVector / MOVE_DIRECTION_TIME;
        _moveDirectionRatio = 1f;
        _transformationIconSize = true;
    }

    public void SetTargetSizeDelta( Vector2 sizeDelta )
    {
        _targetIconDeltaSize = sizeDelta;
    }

    #region Interface methods

    public void OnPointerEnter( UnityEngine.EventSystems.PointerEventData eventData )
    {
        _isMouseHover = true;
        _mouseHoverTime = 0f;
    }

    public void OnPointerExit( UnityEngine.EventSystems.PointerEventData eventData )
    {
        _isMouseHover = false;
    }

    public void OnPointerDown( UnityEngine.EventSystems.PointerEventData eventData )
    {
        // Presses during a drag or a return are ignored because _availableToDrag is false then.
        if( _availableToDrag && OnMouseDown != null )
        {
            OnMouseDown( _buttonID );
        }
    }

    #endregion

    private Sprite GetRuneSprite( RuneType type )
    {
        // The enum value indexes _runeSprites directly, and a type with no matching entry gets a
        // null sprite.
        int id = (int)type;
        if( id < 0 || id >= _runeSprites.Length )
        {
            return null;
        }
        return _runeSprites[id];
    }
}
