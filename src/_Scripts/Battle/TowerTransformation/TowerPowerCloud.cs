/*
 * Drives a tower's power cloud. One SpriteRenderer per level is shown, and its material takes a
 * clamped progress value and an optional blinking colour from a RuntimeColorChanger. A counter
 * text counts toward a target over time. SetElementAndLevel picks the material that progress and
 * blinking write to, so those do nothing until it has run.
 */
using UnityEngine;

public class TowerPowerCloud : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer[] _levelClouds;

	[SerializeField]
	private TextMesh _text;

	[SerializeField]
	private Transform _effectsContainerPosition;
	private Material _selectedMaterial;

	private Utils.Transforms.RuntimeColorChanger _colorChanger;

	private const float animTime = 0.5f;
	private float initialNumber;
	private float currentNumber;
	private float desiredNumber = -1;
	private int _prevValue = -1;

	public Transform GetEffectsContainer()
	{
		return _effectsContainerPosition;
	}

	/// <summary>
	/// Switching blinking off restores the first colour, because Update stops writing colours once
	/// isWork is false.
	/// </summary>
	public void SetRedWinkVisible(bool value)
	{
		_colorChanger.isWork = value;
		if(! value && _selectedMaterial != null)
		{
			_selectedMaterial.SetColor("_ProgressColor", _colorChanger.firstColor);
		}
	}



	#region Engine Methods
	void Awake()
	{
		_colorChanger = gameObject.GetComponent<Utils.Transforms.RuntimeColorChanger>();
	}

	void Update()
	{
		UpdateNumberAnimation();

		if(_colorChanger != null && _colorChanger.isWork && _selectedMaterial != null)
		{
			_selectedMaterial.SetColor("_ProgressColor", _colorChanger.currColor);
		}
	}

	#endregion

	void UpdateNumberAnimation()
	{
		if(currentNumber == desiredNumber)
		{
			return;
		}

		// Speed is set so the whole change takes animTime, with a floor of 3 units per second.
		// Going from 0 to 10 runs at 20/s, while 0 to 1 runs at 3/s and ends in about 0.33 s.
		float speed = Mathf.Abs(desiredNumber - initialNumber) / animTime;
		if(speed < 3.0f)
		{
			speed = 3.0f;
		}

		currentNumber = Mathf.MoveTowards(currentNumber, desiredNumber, speed * Time.deltaTime);

		int intCurrentNumber = Mathf.FloorToInt(currentNumber);

		if(_text != null && _prevValue != intCurrentNumber)
		{
			_prevValue = Mathf.Max(intCurrentNumber, 0);
			_text.text = intCurrentNumber.ToString();
		}
	}

	public void SetElementAndLevel(ElementType element, int level)
	{
		SetRedWinkVisible(false);

		// The clamp allows level to equal the array length. In that case every cloud is hidden and
		// _selectedMaterial keeps its previous value.
		level = Mathf.Clamp(level, 0, _levelClouds.Length);
		for(int i=0; i<_levelClouds.Length; i++)
		{
			_levelClouds[i].gameObject.SetActive(i == level);

			if(i == level)
			{
				_selectedMaterial = _levelClouds[i].material;
			}
		}
	}

	public void SetCountRatio(float ratio)
	{
		if(ratio < 0.0f || float.IsNaN(ratio) || float.IsInfinity(ratio))
		{
			ratio = 0.0f;
		}
		else if(ratio > 1.0f)
		{
			ratio = 1.0f;
		}
		if(_selectedMaterial != null)
		{
			_selectedMaterial.SetFloat("_Progress", ratio);
		}
	}

	public void SetCount(float count, bool instantly)
	{
		if(_text == null)
		{
			return;
		}


		if(count < 0) count = 0;

		if(instantly)
		{
			currentNumber = desiredNumber = count;
			_text.text = Mathf.Floor(count).ToString("f0");
		}
		else
		{
			// Starting from the number currently shown keeps the count continuous and sets the
			// base for the speed.
			initialNumber = currentNumber;
			desiredNumber = count;
		}
	}
}
