/*
 * Drives an altar tower's rune visuals from a progress value and an element. Progress sets the
 * progress shader, grows the sphere and lights a lamp when full. The element sets the shader
 * colours and picks the collect effect. Awake tunes the base class's bobbing and scaling, takes
 * the renderer's material and starts at zero progress in the success state.
 */
using UnityEngine;
using Battle;
using Utils.Transforms;

public class AltarTowerCustomize : MoveSphereTowerCustomize 
{
	[SerializeField]
	private SpriteRenderer _runeProgressRenderer;
	[SerializeField]
	private SpriteRenderer _runeStopProgressWarningAnim;
	[SerializeField]
	private GameObject _fullProgressLight;
	[SerializeField]
	private ParticleSystem[] _cupParticlesContainers;

	private float _lastProgress;
	private Material _selectedMaterial;
	private ElementType _element;
	
	public void InitializeElement(ElementType element)
	{
		this._element = element;
		Color color = ElementValues.GetColorByElement(element);
		
		if (_selectedMaterial != null) {
			_selectedMaterial.SetColor("_ProgressColor", color);
		}
		
		// The main colour keeps the element's RGB but is fully transparent.
		color.a = 0f;
		if (_selectedMaterial != null) {
			_selectedMaterial.SetColor("_MainColor", color);
		}
	}

	public void SetProgress(float progress)
	{		
		_lastProgress = progress;
		// Scale runs from 0.5 at progress 0 to 1.0 at progress 1, e.g. 0.4 gives 0.7.
		_targetSphereScale = 0.5f + (0.5f * progress); 
		
		if (_selectedMaterial != null) {
			_selectedMaterial.SetFloat("_Progress", progress);	
		}
		
		if (_fullProgressLight != null) {
			_fullProgressLight.SetActive(_lastProgress >= 1f);
		}
	}
	
	public void PlayCollectRuneEffect()
	{
		GameObject[] sphereEffects = BattleFactory.Instance.effectPrefabCollection.collectSphereRuneEffects;
		
		int index = (int)_element;
		// Element value 0, or one past the prefab array, spawns nothing.
		if (index > 0 && index < sphereEffects.Length)
		{
			GameObject effect = Instantiate(sphereEffects[index]);
			if (effect != null && _selectedSphere != null) {
				effect.transform.SetParent(_selectedSphere, false);
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_targetSphereScale = 0.5f;
		SetSphereScale(_targetSphereScale);
		
		_sphereScaleSpeed = 0.5f;
		
		// The material must be taken before SetProgress below so the shader starts at zero.
		_selectedMaterial = _runeProgressRenderer.material;
		 
		_moveSpeed = 0.005F;
		_maxOffsetY = 0.01f;
		_sphereMoveDirection = 1;
		
		SetProgress(0f);
		SetSuccessRuneProgress(true);
		if (_selectedSphere != null) {
			SaveStartPosition(_selectedSphere.localPosition);
		}

		if (_runeStopProgressWarningAnim != null) {
			_cachedWarningChanger = _runeStopProgressWarningAnim.GetComponent<RuntimeColorChanger>();
		}
	}

	public void SetSuccessRuneProgress(bool value)
	{
		_runeStopProgressWarningAnim.gameObject.SetActive(!value);
		
		if (_cupParticlesContainers != null)
		{
			for (int i = 0; i < _cupParticlesContainers.Length; i++)
			{
				_cupParticlesContainers[i].enableEmission = value;
			}	
		}
		
		if (!value && _cachedWarningChanger != null) {
			_cachedWarningChanger.SetColorToDefaultState();	
		}
	}
	
	private RuntimeColorChanger _cachedWarningChanger;

	protected override void OnArriveBorder(int direction)
	{
		base.OnArriveBorder(direction);
		// Bobbing reverses away from the border just reached.
		_sphereMoveDirection = -direction;
	}
}
