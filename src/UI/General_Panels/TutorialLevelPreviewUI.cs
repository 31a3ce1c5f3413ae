/*
 * Extends the campaign level preview with inspector-assigned title text, description text, an
 * image and an array of tutorial preview sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialLevelPreviewUI : CampaignLevelPreviewUI
{
	[SerializeField]
	private Text _titleText = null;

	[SerializeField]
	private Text _description = null;

	[SerializeField]
	private Image _image = null;

	[SerializeField]
	private Sprite[] _tutorialSpritesPreview = null;

	public void Initialize(int level)
	{
	}
}
