/*
 * Controls the top panel used to search for a battle: the battle-type icon, the start button, a
 * blinking red background and a search-progress block with an elapsed-time counter. Clicks on the
 * start and cancel buttons are passed on as the OnClickBeginSearch and OnClickCancelSearch events.
 * Showing the search progress resets the timer to zero, and Update then adds frame time while it
 * stays visible.
 */
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;
using Utils.Transforms;

public class TopSearchingBattleUI : MonoBehaviour 
{
    //****FIELDS
    [SerializeField]
    private GameObject _battleIconsContainer;
    [SerializeField]
    private GameObject[] _battleTypeIcons;
    [SerializeField]
    private MainMenuPlayButtonUI _startButton;
    [SerializeField]
    private RuntimeChangeAlpha _redBackground;

    [Header("SearchFields")]
    [SerializeField]
    private GameObject _searchProgressContainer;
    [SerializeField]
    private Text _searchTitleText;
    [SerializeField]
    private Text _timeText;
    [SerializeField]
    private Button _cancelBtn;
    
    private float _searchTime;
    /// <summary>
    /// While true, Update advances _searchTime every frame.
    /// </summary>
    private bool _visibleSearchingProgress;
    
    //****EVENTS
    public delegate void ClickCancelSearchDelegate();
    public event ClickCancelSearchDelegate OnClickCancelSearch;

    public delegate void ClickBeginSearchDelegate();
    public event ClickBeginSearchDelegate OnClickBeginSearch;


    //****PUBLIC
    public void ShowRedBackgroundBlinking()
    {
        if(_redBackground != null)
        {
            // Starts the blink with the argument 2.
            _redBackground.InitializePasses(2);
        }
    }

    public void SetBattleType(BattleType type)
    {
        if(_battleTypeIcons != null)
        {
            for(int i = 0; i < _battleTypeIcons.Length; i++)
            {
                // The enum value is used directly as the icon index, except RANDOM, which always
                // maps to index 3. Only the icon at that index is activated. If no icon exists at
                // that index, every icon is hidden.
                int iconIndex = (int)type;
                if(type == BattleType.RANDOM)
                {
                    iconIndex = 3;
                }
                _battleTypeIcons[i].SetActive(i == iconIndex);
            }
        }
    }

    public void SetVisibleSearchingProgress(bool value)
    {
        _visibleSearchingProgress = value;
        if(value) {
            // Resets the counter so each new search starts from 0.
            SetSearchTime(0);
        }
        _searchProgressContainer.SetActive(value);
    }

    public void SetVisible(bool value)
    {
        gameObject.SetActive(value);
        // Clears the red background's alpha whenever visibility changes, so a blink left over from
        // before does not show.
        _redBackground.ApplyAlphaValue(0);
    }

    public void SetBattleIconVisible(bool value)
    {
        if(_battleIconsContainer != null) {
            _battleIconsContainer.SetActive(value);
        }
    }

    public void SetStartButtonState(bool visible, bool isActive)
    {
        _startButton.gameObject.SetActive(visible);
        _startButton.SetInteractable(isActive);
    }
    
    public void SetSearchTime(float time)
    {
        _searchTime = time;
        if(_timeText != null)
        {
            // Seconds are truncated before formatting, so 65.7 is shown as 65.
            _timeText.text = MyMathfUtils.TimeSecToString((int)_searchTime);
        }
    }
    
    public void UpdateTextsLanguage()
    {
        if(_searchTitleText != null)
        {
            _searchTitleText.text = LanguageManager.GetText("searchingBattle");
        }
    }

    //****UNITY BEHAVIOUR
    private void Awake()
    {
        
        UpdateTextsLanguage();

        _startButton.OnClickUI += OnClickBeginSearchBtn;
        if(_cancelBtn != null)
        {
            // The event is raised only if something has subscribed. With no subscriber the click
            // does nothing.
            _cancelBtn.onClick.AddListener(() => {
                if(OnClickCancelSearch != null) { OnClickCancelSearch(); }
            });
        }
    }

    
    private void OnClickBeginSearchBtn(OnClickedUIBehavion clickedUI)
    {
        // Ignores clicks reported for any UI other than this panel's start button.
        if(clickedUI == _startButton && OnClickBeginSearch != null)
        {
            OnClickBeginSearch();
        }
    }

    private void Update()
    {
        if(_visibleSearchingProgress)
        {
            // Accumulates real frame time, so the shown time grows by whole seconds as the
            // fraction builds up.
            SetSearchTime(_searchTime + Time.deltaTime);
        }
    }
}
