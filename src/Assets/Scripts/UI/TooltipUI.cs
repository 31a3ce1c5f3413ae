using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip of the scene (skill and rune descriptions). It is shown by the element under the pointer
/// and hides itself when the pointer moves away.
/// </summary>
public class TooltipUI : MonoBehaviour
{
	private const float HIDE_POINTER_DISTANCE = 20f;

	public static TooltipUI Instance { get; private set; }

	[SerializeField]
	private RectTransform _tooltipContainer;
	[SerializeField]
	private Text _tooltipText;

	private Vector3 _showPointerPosition;

	public bool IsActive
	{
		get { return _tooltipContainer.gameObject.activeSelf; }
	}

	public void ShowTooltip(string text)
	{
		_showPointerPosition = Input.mousePosition;
		UpdateTooltipText(text);
		_tooltipContainer.gameObject.SetActive(true);
	}

	public void UpdateTooltipText(string text)
	{
		_tooltipText.text = text;
	}

	/// <param name="verticalPivot">0: the tooltip is above the position, 1: under it</param>
	public void SetPosition(Vector3 position, int verticalPivot = 0)
	{
		_tooltipContainer.pivot = new Vector2(0.5f, verticalPivot);
		_tooltipContainer.position = position;
	}

	private void HideTooltip()
	{
		_tooltipContainer.gameObject.SetActive(false);
	}

	private void Awake()
	{
		Instance = this;
		HideTooltip();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		if (IsActive && (Input.mousePosition - _showPointerPosition).magnitude > HIDE_POINTER_DISTANCE)
		{
			HideTooltip();
		}
	}
}
