/*
 * Shows the loading UI, waits half a second, then sets up the battle for the location chosen in
 * BattleManager. That setup is a realtime action source, a tutorial level built from a prefab, or
 * a replay action source. A missing level or controller sends the game back to the main menu.
 */
using Battle.ActionSource;
using Battle.Controller;
using System.Collections;
using UnityEngine;

public class BattleInitializer : MonoBehaviour
{
    [SerializeField]
    private LevelDataPrefab _initializeData;

    [SerializeField]
    private LoadingBattleUI _loadingUI;

    private void Awake()
    {
        if (_loadingUI != null)
            _loadingUI.gameObject.SetActive(true);

        StartCoroutine(CreateBattleControllerAfterDelay());
    }

    private IEnumerator CreateBattleControllerAfterDelay()
    {
        // Setup runs half a second after Awake rather than in the same frame.
        yield return new WaitForSeconds(0.5f);
        var BMinstance = BattleManager.Instance;

        if (BMinstance.location == BattleLocation.REALTIME)
        {
            gameObject.AddComponent<RealtimeActionSource>();
        }
        else if (BMinstance.location == BattleLocation.LOCAL)
        {
            var tutorialLevels = Tutorial.TutorialManager.Instance.prefabResources.tutorialLevels;
            // The selected index is clamped to 0..6, so a selection of 9 loads tutorial level 6
            // and -1 loads level 0.
            int index = Mathf.Clamp(BattleManager.Instance.selectedTutorialIndex, 0, 6);

            InitializeLevelFromPrefab(tutorialLevels[index].GetComponent<LevelDataPrefab>());
        }
        else if (BMinstance.location == BattleLocation.REPLAY)
        {
            gameObject.AddComponent<ReplayActionSource>();
        }
    }

    private void InitializeLevelFromPrefab(LevelDataPrefab initializeData)
    {
        if (initializeData == null)
        {
            GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
            return;
        }

        var controller = initializeData.GetComponent<LocalBattleController>();
        if (controller != null)
        {
            // A prefab asset that is not placed in a scene has a null scene name, which tells an
            // asset apart from a scene instance.
            bool isPrefabAsset = initializeData.gameObject.scene.name == null;
            if (isPrefabAsset)
            {
                // For an asset, a new component of the same concrete controller type is added to
                // this object and initialized from the asset's data.
                controller = gameObject.AddComponent(controller.GetType()) as LocalBattleController;
                controller.InitializeFromPrefab(initializeData);
            }
            else
            {
                controller.InitializeFromPrefab(initializeData);

                // For a scene instance, the background map is first moved beside this object. Then
                // the remaining children and the LevelDataPrefab component are destroyed.
                var backMap = initializeData.GetComponentInChildren<BackgroundMapComponent>();
                if (backMap != null)
                    backMap.transform.SetParent(transform.parent, false);

                foreach (Transform child in initializeData.transform)
                    Destroy(child.gameObject);

                Destroy(initializeData);
            }
        }
        else
        {
            GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
        }
    }
}
