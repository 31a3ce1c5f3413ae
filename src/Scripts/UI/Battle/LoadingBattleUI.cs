/*
 * Runs the battle loading screen: an animated loading title, a twenty-second timer that swaps in
 * an error panel with a return-to-main-menu button, and a fade-out when Hide is called. Awake
 * starts both coroutines by their string names, so they can later be stopped by name. Hide works
 * only once; it hides the hide container, then after a one-second delay stops the title animation
 * and fades the whole screen through an added CanvasGroup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingBattleUI : MonoBehaviour
{
    [SerializeField]
    private Image _background;
    [SerializeField]
    private GameObject _hideContainer;
    [SerializeField]
    private GameObject _loadingBattleContainer;
    [SerializeField]
    private Text _loadingTitle;

    [Header( "ErrorLoading" )]
    [SerializeField]
    private GameObject _errorLoadingContainer;
    [SerializeField]
    private Text _errorLoadingText;
    [SerializeField]
    private Button _returnToMainMenuBtn;

    private string _languageTextString;
    private int _pointCounts;
    private CanvasGroup _canvasGroup;
    private Vector2 _startTextPosition;
    private bool _isWaitHiding = true;


    private void Awake() 
    {
        StartCoroutine( "ShowErrorMsgAfterTime" );
        // ChangeAlpha fades the CanvasGroup added here, so Hide relies on Awake having run first.
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        if( _loadingTitle != null )
        {
            _languageTextString = LanguageManager.GetText( "loading_caps" );
            _loadingTitle.text = _languageTextString;
            _startTextPosition = _loadingTitle.rectTransform.anchoredPosition;
            // Shifts the title left by half the preferred width of the undotted text, measured
            // before any dots are appended.
            _loadingTitle.rectTransform.anchoredPosition = new Vector2( -( _loadingTitle.preferredWidth / 2f ), _startTextPosition.y );
            StartCoroutine( "ChangeTextPointsCount" );
        }
        if( _loadingBattleContainer != null )
        {
            _loadingBattleContainer.SetActive( true );
        }
        if( _errorLoadingContainer != null )
        {
            _errorLoadingContainer.SetActive( false );
        }
    }

    public void ShowErrorLoadingMsg()
    {
        if( _errorLoadingContainer != null )
        {
            _errorLoadingContainer.SetActive( true );
        }
        if( _returnToMainMenuBtn != null )
        {
            Text t = _returnToMainMenuBtn.GetComponentInChildren<Text>();
            if( t != null )
            {
                t.text = LanguageManager.GetText( "return_caps" );
            }

            // The error message is filled in only when a return button is assigned, because this
            // check sits inside the button check.
            if( _errorLoadingText != null )
            {
                _errorLoadingText.text = LanguageManager.GetText( "errorLoadingBattleMsg" );
            }
            // Each call adds another listener to the button.
            _returnToMainMenuBtn.onClick.AddListener( () =>
            {
                GameManager.Instance.ChangeScene( GameScene.MAIN_MENU );
            } );
        }
    }

    public void SetPlayerNames( string[] players )
    {
    }

    public void OnPlayerLoaded( int index )
    {
    }

    public void SetCurrentPlayer( int index )
    {
    }

    public void Hide()
    {
        // The flag turns repeated calls into no-ops, so only one fade ever starts.
        if( _isWaitHiding )
        {
            _isWaitHiding = false;
            if( _hideContainer != null )
            {
                _hideContainer.SetActive( false );
            }
            StartCoroutine( ChangeAlpha() );
        }
    }

    public void InitializeLoadingScreen( bool isReloading, byte controlledPlayerID, Battle.BattlePlayer[] players )
    {
        string[] playerNames = new string[players.Length];
        for( int i = 0; i < players.Length; i++ )
        {
            // Each label reads as the player's name followed by the element in parentheses.
            playerNames[i] = players[i].playerName + " (" + players[i].element + ")";
        }
        SetPlayerNames( playerNames );
        SetCurrentPlayer( controlledPlayerID );
        if( isReloading )
        {
            // On a reload, every player other than the controlled one is reported as already
            // loaded, using its playerId.
            for( int i = 0; i < players.Length; i++ )
            {
                if( players[i].playerId != controlledPlayerID )
                {
                    OnPlayerLoaded( players[i].playerId );
                }
            }
        }
    }

    private IEnumerator ChangeTextPointsCount()
    {
        while( true )
        {
            yield return new WaitForSeconds( 0.25f );
            // The counter cycles 1, 2, 3, 0 every quarter second, giving the title one, two, three
            // and then no trailing dots.
            _pointCounts = ( ++_pointCounts ) % 4;
            string newLoadingString = _languageTextString;
            for( int i = 0; i < _pointCounts; i++ )
            {
                newLoadingString += ".";
            }
            if( _loadingTitle != null )
            {
                _loadingTitle.text = newLoadingString;
            }
        }
    }

    private IEnumerator ShowErrorMsgAfterTime()
    {
        yield return new WaitForSeconds( 20f );
        ShowErrorLoadingMsg();
        // Stopping by name works because Awake started this coroutine with its string name.
        StopCoroutine( "ChangeTextPointsCount" );

        if( _hideContainer != null )
        {
            _hideContainer.SetActive( false );
        }
    }

    private IEnumerator ChangeAlpha()
    {
        yield return new WaitForSeconds( 1f );
        StopCoroutine( "ChangeTextPointsCount" );
        while( _canvasGroup.alpha > 0f )
        {
            // Alpha drops by 2 per second, so a full fade from 1 takes about half a second of
            // frames.
            _canvasGroup.alpha = Mathf.Clamp01( _canvasGroup.alpha - 2f * Time.deltaTime );
            yield return null;
        }
        if( _loadingBattleContainer != null )
        {
            _loadingBattleContainer.SetActive( false );
        }
    }
}
