using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Utils
{
	/// <summary>
	/// Image button with two image states: active (its window is open) and inactive.
	/// </summary>
	public class MyImageButton : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField]
		private Image _image;
		[SerializeField]
		private Color _activeColor = Color.white;
		[SerializeField]
		private Color _inactiveColor = Color.gray;

		public UnityEvent onClick = new UnityEvent();

		public void SetImageActiveState(bool isActive)
		{
			_image.color = isActive ? _activeColor : _inactiveColor;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			onClick.Invoke();
		}

		private void Awake()
		{
			SetImageActiveState(false);
		}
	}
}
