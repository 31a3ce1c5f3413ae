/*
 * Backs a panel of online battles: its watch button asks the server to join a running battle as a
 * viewer, and it sends a request for the list of active battles. Server replies arrive through the
 * NetworkManager event subscribed in Awake and removed in OnDestroy. An accepted watch request
 * starts the realtime battle; a returned battle list is only logged.
 */
using UnityEngine;
using UnityEngine.UI;
using MyNetwork;
using MyNetwork.ClientMessage;

public class OnlineBattlesView : MonoBehaviour
{

    [SerializeField]
    private BattlePreviewDataUI _battlePreviewPrefab;

    [SerializeField]
    private Button _watchNowBtn;

    [SerializeField]
    private RectTransform _battlesPreviewContainer;

    public void SetInteractableWatchBtn(bool value)
    {
        _watchNowBtn.interactable = value;
    }

    /// <summary>
    /// Removes every child preview from the container; Awake calls it so the panel starts empty.
    /// </summary>
    public void CreateBattlesPreview()
    {
       foreach (Transform child in _battlesPreviewContainer)
       {
            Destroy(child.gameObject);
       }
    }

    public void SendLoadActiveBattlesList()
    {
        // Asks for active battles of type RANDOM; the reply is handled as ActiveBattlesListMsg in
        // OnHandleNetworkMsg.
        ActiveBattlesListMsg activeBattlesListMsg = new ActiveBattlesListMsg(BattleType.RANDOM);
        NetworkManager.Instance.SendClientMessage(activeBattlesListMsg);
    }

    private void Awake()
    {
        _watchNowBtn.onClick.AddListener(() => {
            ViewActiveBattleMsg activeBattleMsg = new ViewActiveBattleMsg(0);
            NetworkManager.Instance.SendClientMessage(activeBattleMsg);
        });
        NetworkManager.Instance.OnHandleServerMessage += OnHandleNetworkMsg;

        CreateBattlesPreview();
    }

    private void OnDestroy()
    {
        NetworkManager.Instance.OnHandleServerMessage -= OnHandleNetworkMsg;
    }

    private void OnHandleNetworkMsg(IServerMessage message)
    {
        if (message is ViewActiveBattleMsg)
        {
            var viewActiveBattleMsg = message as ViewActiveBattleMsg;
            Debug.Log("Handle message view active batle witch code " + viewActiveBattleMsg.resultCode);
            // Only code 1 starts the battle; other codes are logged and otherwise ignored here.
            if (viewActiveBattleMsg.resultCode == 1)
            {
               BattleManager.Instance.StartRealtimeBattle();
            }
        }
        else if (message is ActiveBattlesListMsg)
        {
            var viewActiveBattlesListMsg = message as ActiveBattlesListMsg;
            Debug.Log("OnLoad online battles array " + viewActiveBattlesListMsg.battlesDataArray.Length);
        }

    }
}
