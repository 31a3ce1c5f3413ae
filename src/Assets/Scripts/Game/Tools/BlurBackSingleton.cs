/*
 * Keeps a single instance that builds the blurred background behind menus. It spawns a preview
 * prefab for either a campaign section and level or a multiplayer battle type, then renders it
 * through a camera into a new 1920x1080 texture shown on a RawImage. The material cross-fades from
 * the previous texture through _SwapProgressRatio. Campaign backs also render an unblurred map
 * preview into a serialized render texture. Calls run in a fixed order: SetNewBack, then
 * RenderBackTexture, then RenderMapPreviewTexture for campaigns only.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class BlurBackSingleton : MonoBehaviour {

	public static BlurBackSingleton Instance;
	public GameObject[] _tutorialPreviews;
	public GameObject[] _scoutingPreviews;

	public GameObject[] _multiplayerPreviews;

	[SerializeField]
	private GameObject _currentBackFon;

	[SerializeField]
	private RawImage _targetImageForBackgroundTexture;

	[SerializeField]
	private RenderTexture _rendererMapPreviewTexture;

	[SerializeField]
	private Camera _rendererCamera;
	
	private Material _backgroundMapMaterial;

	private Texture _lastRendererBackMapTexture;

	private Texture _oldRendererBackMapTexture;

	/// <summary>
	/// Both layer indices are looked up by name in Awake, before the singleton check.
	/// </summary>
	private static int HIDDEN_FOR_CAMERA_LAYER = 0;
	private static int BLUR_BACK_LAYER;

	private BoxBlur _blurEffectScript;

	float _currentSwapBackgroundRatio;

	void Awake () {
		if (_targetImageForBackgroundTexture != null) {
			_backgroundMapMaterial = _targetImageForBackgroundTexture.material;
		}

		HIDDEN_FOR_CAMERA_LAYER = LayerMask.NameToLayer("HiddenForCameraLayer");
		BLUR_BACK_LAYER = LayerMask.NameToLayer("BlurBack");

		// A second instance destroys only this component, not its GameObject.
		if (Instance != null) {
			UnityEngine.Object.DestroyImmediate(this);
			return;
		}
		Instance = this;
		_blurEffectScript = _rendererCamera.GetComponent<BoxBlur>();
	}

	public void ShowCampaignBack (byte sectionID, int levelID) {
		GameObject[] sectionBack = GetSectionPreviews(sectionID);
		// Section 0 maps to tutorial previews and section 1 to scouting previews. Any other
		// section gets null and shows nothing.
		if (sectionBack == null || sectionBack.Length == 0 || levelID >= sectionBack.Length) {
			return;
		}
		SetNewBack(GameObject.Instantiate(sectionBack[levelID]));
		RenderBackTexture();
		RenderMapPreviewTexture();
	}

	public GameObject[] GetSectionPreviews (byte section) {
		switch (section) {
		case 0: 
			return _tutorialPreviews;
		case 1: 
			return _scoutingPreviews;
		default:
			return null;
		}
	}

	public void ShowMultiplayerBack (BattleType battleType, bool isRankingMatch) {
		// The battle type's integer value is used as the index into the multiplayer previews.
		if (_multiplayerPreviews == null || _multiplayerPreviews.Length == 0 || (int)battleType >= _multiplayerPreviews.Length) {
			return;
		}
		SetNewBack (GameObject.Instantiate(_multiplayerPreviews [(int)battleType]));
		RenderBackTexture();
	}

	private void SetNewBack (GameObject newBackObject) {
		if (_currentBackFon != null) {
			// Destroyed immediately so the old back cannot appear in the next Render call.
			GameObject.DestroyImmediate(_currentBackFon);
		}
		_currentBackFon = newBackObject;
		if (_currentBackFon != null) {
			_currentBackFon.transform.SetParent (this.transform);

			Utils.TransformUtils.SetLayerRecursively (_currentBackFon, this.gameObject.layer, HIDDEN_FOR_CAMERA_LAYER);
		}
	}

	private void RenderBackTexture () {
		// Only the BlurBack layer is drawn, with blur on. A fresh texture is created on every
		// call.
		_rendererCamera.cullingMask = 1 << BLUR_BACK_LAYER; 
		if (_blurEffectScript != null) {
			_blurEffectScript.enabled = true;
		}
		RenderTexture rt = new RenderTexture(1920, 1080, 16);
		_rendererCamera.targetTexture = rt;
		_rendererCamera.Render();
		_rendererCamera.targetTexture = null;
		
		if (_backgroundMapMaterial != null) {
			_targetImageForBackgroundTexture.texture = rt;
			_backgroundMapMaterial.SetFloat("_SwapProgressRatio", 1.0f);
			_backgroundMapMaterial.SetTexture("_MainTex", rt);
		}
		// Keeps the current texture and the one before it, and destroys the one before that. For
		// renders A, B, C: at C, B becomes _OldTex, A is destroyed, and C becomes the newest
		// texture.
		if (_lastRendererBackMapTexture != null) {
			_backgroundMapMaterial.SetTexture("_OldTex", _lastRendererBackMapTexture);
			if (_oldRendererBackMapTexture != null) {
				Destroy(_oldRendererBackMapTexture);
			}
			_oldRendererBackMapTexture = _lastRendererBackMapTexture;
			StartCoroutine(ChangeSwapRatioMapBackgrounds());
		}

		_lastRendererBackMapTexture = rt;
	}

	private IEnumerator ChangeSwapRatioMapBackgrounds () {
		_currentSwapBackgroundRatio = 0.0f;
		while (_currentSwapBackgroundRatio < 1.0f) {
			// The ratio rises about 2 per second and so reaches 1 in roughly 0.5 s, about 30
			// frames at 60 fps. The last value can pass 1, for example 0.99 + 0.033.
			_currentSwapBackgroundRatio += 2.0f * Time.deltaTime;
			if (_backgroundMapMaterial != null) {
				_backgroundMapMaterial.SetFloat("_SwapProgressRatio", _currentSwapBackgroundRatio);
			}

			yield return 0;
		}
	}

	private void RenderMapPreviewTexture () {
		// Draws both layers with blur off into the same serialized preview texture each time. The
		// mask and blur setting stay as set here after the call.
		_rendererCamera.cullingMask = 1 << BLUR_BACK_LAYER;
		_rendererCamera.cullingMask |= 1 << HIDDEN_FOR_CAMERA_LAYER;
		if (_blurEffectScript != null) {
			_blurEffectScript.enabled = false;
		} 
		_rendererCamera.targetTexture = _rendererMapPreviewTexture;
		_rendererCamera.Render();
		_rendererCamera.targetTexture = null;
	}
}
