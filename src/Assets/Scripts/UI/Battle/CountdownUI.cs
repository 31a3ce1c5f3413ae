/*
 * Shows a ready title and a whole-second countdown in the player's element color, then hides
 * itself when time runs out; it stays hidden until Initialize activates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountdownUI : MonoBehaviour {

	[SerializeField]
	private Text _titleText;
	[SerializeField]
	private Text _countdownText;

	private float _currTime;
	private bool _initialized;


    #region Implemented methods

    private void Awake() 
	{
		// Initialize sets the flag before activating the object, so the Awake that activation
		// triggers leaves it visible.
		if(!_initialized)
		{
			gameObject.SetActive(false);
		}
	}

	public void Initialize( float countdownTime, ElementType playerElement )
	{
		_initialized = true;
		_currTime = countdownTime;
		gameObject.SetActive( true );
		_titleText.color = ElementValues.GetColorByElement( playerElement );
		_countdownText.color = ElementValues.GetColorByElement( playerElement );
		_titleText.text = LanguageManager.GetText( "countdown_ready_caps" );
	}

	private void Update()
	{
		if( _currTime > 0f )
		{
			_currTime -= Time.deltaTime;
			if( _countdownText != null )
			{
				// The shown value never drops below 1: with 2.4 s left it shows 3, and with 0.5 s
				// left it shows 1.
				_countdownText.text = Mathf.Ceil( Mathf.Max( _currTime, 1f ) ).ToString( "f0" );
			}
			if( _currTime < 0f )
			{
				gameObject.SetActive( false );
			}
		}
	}

    #endregion
}
