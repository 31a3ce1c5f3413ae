/*
 * Shows a dialog panel whose overall opacity and text opacity each ease toward a target in
 * LateUpdate, and passes continue-button clicks on to OnClickContinue. Awake starts the panel and
 * text fully transparent, clears the text and hides the button. SetText cross-fades: when text is
 * showing it only lowers the text target to 0 and keeps the new string pending. LateUpdate then
 * swaps the string in at zero alpha and fades it back up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementalDialogUI : CachedRectTransform 
{
	public delegate void ContinueButtonClickDelegate();

	public event ContinueButtonClickDelegate OnClickContinue;

	[SerializeField]
	private Text _elementalistText;
	[SerializeField]
	private Button _continueBtn;
	[SerializeField]
	private RectTransform _cloudContainer;

	private CanvasGroup _canvasGroup;
	private float _targetAlpha;
	/// <summary>
	/// Seconds for a full 0-to-1 panel fade; the text moves 1.5 times faster, so a text fade takes
	/// about 0.1 s.
	/// </summary>
	private float _changeAlphaTime = 0.15f;
	private float _targetTextAlpha;

    private CanvasGroup _textCanvasGroup;
    public void SetText(string text)
    {
		_targetText = text;
		// Hidden text, or text with no CanvasGroup to fade, is replaced at once; another call
		// before the fade-out ends just overwrites the pending string.
		if( _targetTextAlpha == 0f || _textCanvasGroup == null )
		{
			ShowTargetText();
		}
		else
		{
			_targetTextAlpha = 0f;
		}
    }
	public void SetVisible(bool value)
	{
        _targetAlpha = value ? 1 : 0;
	}
	public void SetContinueButtonVisible(bool value)
	{
		_continueBtn.gameObject.SetActive( value );
	}

	private Color _specialColor = MyMathfUtils.HexToColor( 16742725 );

	private string _targetText;
	private void ShowTargetText()
	{
        _targetTextAlpha = 1f;
		if (_elementalistText != null)
		{
            _elementalistText.text = _targetText;
		}
		_targetText = null;
	}

    private void Awake() 
	{
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = 0;
        }

        _textCanvasGroup = _elementalistText.GetComponent<CanvasGroup>();
        if (_textCanvasGroup != null)
        {
            _textCanvasGroup.alpha = 0;
        }

        if (_elementalistText != null)
        {
			_elementalistText.text = string.Empty;
        }
		_targetTextAlpha = 0;
		SetContinueButtonVisible( false );


		_continueBtn.onClick.AddListener( ClickContinue );
	}

    private void LateUpdate()
    {
        if (_canvasGroup != null && _canvasGroup.alpha != _targetAlpha)
        {
            float alphaDelta = Mathf.Sign(_targetAlpha - _canvasGroup.alpha);
            // Sign makes the step constant and Clamp01 stops it at the 0 or 1 target; at deltaTime
            // 0.05 the panel moves 0.05 / 0.15 ≈ 0.33 per frame.
            float targetAlpha = Mathf.Clamp01(_canvasGroup.alpha + alphaDelta * Time.deltaTime / _changeAlphaTime);
            _canvasGroup.alpha = targetAlpha;
        }
        if (_textCanvasGroup != null && _textCanvasGroup.alpha != _targetTextAlpha)
        {
            float alphaDelta = Mathf.Sign(_targetTextAlpha - _textCanvasGroup.alpha);
            float targetAlpha = Mathf.Clamp01(_textCanvasGroup.alpha + alphaDelta * 1.5f * Time.deltaTime / _changeAlphaTime);
			// The swap sets the text target back to 1, so the next frames fade the new string in.
			if( targetAlpha == 0f && _targetText != null )
			{
				ShowTargetText();
			}
            _textCanvasGroup.alpha = targetAlpha;
        }
    }


	private void ClickContinue()
	{
		if( OnClickContinue != null )
		{
			OnClickContinue();
		}
	}
}
