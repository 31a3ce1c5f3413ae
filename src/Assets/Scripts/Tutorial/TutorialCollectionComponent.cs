/*
 * Holds Inspector references to the tutorial battle levels, the dialog prefab and the tutorial
 * views.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialCollectionComponent : MonoBehaviour
	{
		public TutorialBattleController[] tutorialLevels;

		public ElementalDialogUI tutorialDialogUIPrefab;

		public TutorialView0 tutorialView0;

		public TutorialView2 tutorialView2;

		public TutorialView4 tutorialView4;

		public TutorialView5 tutorialView5;

		public TutorialView6 tutorialView6;
	}
}
