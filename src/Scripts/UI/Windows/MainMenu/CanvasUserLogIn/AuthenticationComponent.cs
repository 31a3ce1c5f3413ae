/*
 * Runs the login screen. It restores the saved nickname, caps names at 15 characters, and on Play
 * either connects and authenticates or, once connecting has failed, continues offline.
 * OnClickLogIn subscribes to NetworkManager events and calls ConnectToServer. OnNetEvent sends the
 * name and hash on CONNECT_SUCCESS and shows an error on SERVER_DISCONNECT. OnAuthenticationHandle
 * resumes a battle or saves the skill tree and moves on. Any failure calls SetPossiblePlayOffline,
 * which re-enables the button and relabels it, so the next click takes the offline path. Language
 * changes refresh the texts, and OnDestroy removes every subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class AuthenticationComponent : MonoBehaviour 
{
    private const int MAX_PLAYER_NAME_LENGTH = 15;

    private const string PLAYER_NICKNAME_KEY = "lastPlayerNickname";

    [SerializeField]
    private Text _tryConnectionMessage;
    [SerializeField]
    private Text _cantConnectMessage;
    [SerializeField]
    private Text _gameVersion;
    [SerializeField]
    private Text _enterNameTitleText;
    
    [Header("Authentification")]
    [SerializeField]
    private GameObject _authContainer;
    [SerializeField]
    private Button _logInButton;
    [SerializeField]
    private InputField _playerNameField;

    private bool _isCantConnectToServer;

    private string _playerUsername;
    private string _playerHash;

    public void Start()
    {
        _gameVersion.text = "v0.2";
        _cantConnectMessage.enabled = false;
        _tryConnectionMessage.enabled = false;

        // PlayerPrefs returns an empty string when no nickname was saved, so the field then keeps
        // its own text.
        string playerName = PlayerPrefs.GetString(PLAYER_NICKNAME_KEY);
        if (playerName.Length > 0)
        {
            _playerNameField.text = playerName;
        }

        _logInButton.onClick.AddListener(OnClickLogIn);

        if (_playerNameField != null)
        {
            // Cuts every edit back to 15 characters; assigning the shortened text raises the event
            // again, but the length check then stops it.
            _playerNameField.onValueChanged.AddListener(s =>
            {
                if (_playerNameField.text.Length > MAX_PLAYER_NAME_LENGTH)
                {
                    _playerNameField.text = _playerNameField.text.Substring(0, MAX_PLAYER_NAME_LENGTH);
                }
            });
        }

        LanguageManager.Instance.OnChangeLanguage += UpdateLanguageText;
        UpdateLanguageText();
    }

    private void LoadNextScene()
    {
        int targetIndex = Tutorial.TutorialManager.Instance.targetTutorialBattleIndex;
        // Index 0 means the first tutorial battle is not finished, so that battle starts instead
        // of the main menu.
        if (targetIndex == 0) //Игрок не прошел первый бой
        {
            BattleManager.Instance.StartTutorialBattle(targetIndex);
        }
        else
        {
            GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
        }
    }

    #region LanguageMethods

    private void UpdateLanguageText()
    {
        if (_isCantConnectToServer)
        {
            SetTextLogInButton(LanguageManager.GetText("PlayOffline"));
        }
        else
        {
            SetTextLogInButton(LanguageManager.GetText("Play"));
        }
            

        if (_tryConnectionMessage != null)
        {
            _tryConnectionMessage.text = LanguageManager.GetText("TryConnectToServer");
        }
            

        if (_enterNameTitleText != null)
        {
            _enterNameTitleText.text = LanguageManager.GetText("EnterName") + "...";
        }
    }

    #endregion

    #region NETWORK SERVICES
    private void OnClickLogIn()
    {
        _playerUsername = _playerNameField.text;
        // The limit is checked again in case the field's text was set without passing through the
        // edit listener.
        if (_playerUsername.Length > MAX_PLAYER_NAME_LENGTH)
        {
            _playerUsername = _playerUsername.Substring(0, MAX_PLAYER_NAME_LENGTH);
        }
        if (_playerUsername.Length > 0)
        {
            PlayerPrefs.SetString(PLAYER_NICKNAME_KEY, _playerUsername);
            // The hash is made only for a non-empty name; a guest login leaves _playerHash as it
            // was, null if never set.
            _playerHash = _playerUsername.GetHashCode().ToString();
        }
        else
        {
            // The guest name is used for this session only and is not saved.
            _playerUsername = LanguageManager.GetText("Guest");
        }

        // After a failed attempt, a second click skips the server, turns off reconnect attempts
        // and goes straight to the next scene.
        if (_isCantConnectToServer)
        {
            MyNetwork.NetworkManager.Instance.isTryReconnectToServer = false;
            PlayerManager.Instance.playerName = _playerUsername;
            LoadNextScene();
        }
        else
        {
            _tryConnectionMessage.enabled = true;
            
            // The button stays disabled while connecting; SetPossiblePlayOffline enables it again
            // on failure.
            _logInButton.interactable = false;

            // Handlers are attached only on the online path and removed in OnDestroy.
            MyNetwork.NetworkManager.Instance.OnNetEvent += OnNetEvent;
            MyNetwork.NetworkManager.Instance.OnHandleServerMessage += OnAuthenticationHandle;
            MyNetwork.NetworkManager.Instance.ConnectToServer();
        }
    }

    private void SetPossiblePlayOffline()
    {
        _logInButton.interactable = true;
        _isCantConnectToServer = true;
        if (_tryConnectionMessage != null)
            _tryConnectionMessage.enabled = false;

        UpdateLanguageText();
    }

    private void OnAuthenticationHandle(MyNetwork.IServerMessage message)
    {
        // Server messages of other types are ignored here.
        if (message is MyNetwork.ServerMessage.AuthenticationResponce)
        {
            MyNetwork.ServerMessage.AuthenticationResponce authRespMsg = (message as MyNetwork.ServerMessage.AuthenticationResponce);
            if (authRespMsg.authResult == MyNetwork.ServerMessage.AuthenticationResult.SUCCESS)
            {
                if (authRespMsg.inBattle)
                {
                    // A player the server reports as already in a battle goes straight back into
                    // it, without the scene change below.
                    BattleManager.Instance.StartRealtimeBattle();
                }
                else
                {
                    PlayerManager player = PlayerManager.Instance;

                    // The selected skill tree is sent as bytes before leaving the screen; the send
                    // is skipped if no NetworkManager exists.
                    var msg = new MyNetwork.ClientMessage.SaveSkillTreeMsg(0, player.GetSelectedSkillTree().toByteArray());
                    if (MyNetwork.NetworkManager.Instance != null)
                    {
                        MyNetwork.NetworkManager.Instance.SendClientMessage(msg);
                    }
                    LoadNextScene();
                }
            }
            else
            {
                _cantConnectMessage.enabled = true;

                // Offline mode is enabled first; the switch then sets the error text, and results
                // it does not list leave the text unchanged.
                SetPossiblePlayOffline();
                
                switch (authRespMsg.authResult)
                {
                    case MyNetwork.ServerMessage.AuthenticationResult.WRONG_DATA:
                        _cantConnectMessage.text = LanguageManager.GetText("errorAuthData");
                        break;
                    case MyNetwork.ServerMessage.AuthenticationResult.WRONG_AUTH_TYPE:
                        _cantConnectMessage.text = LanguageManager.GetText("errorAuthType");
                        break;
                    case MyNetwork.ServerMessage.AuthenticationResult.WRONG_CLIENT_VERSION:
                        // The required version is inserted into the localized message, e.g.
                        // version 3 with subversion 1 gives "v3.1".
                        string errorClientMassege = string.Format(LanguageManager.GetText("errorClientVersion"), 
                            "v" + authRespMsg.requareClientVersion + "." + authRespMsg.requareClientSubversion);
                        _cantConnectMessage.text = errorClientMassege;
                        break;
                }
            }
        }
    }

    private void SetTextLogInButton(string text)
    {
        if (_logInButton != null)
        {
            Text butText = _logInButton.GetComponentInChildren<Text>();
            if (butText != null)
            {
                butText.text = text;
            }
        }
    }

    void OnDestroy()
    {
        // Detaches from the NetworkManager and LanguageManager events so they do not call back
        // into this destroyed screen.
        MyNetwork.NetworkManager.Instance.OnNetEvent -= OnNetEvent;
        MyNetwork.NetworkManager.Instance.OnHandleServerMessage -= OnAuthenticationHandle;
        LanguageManager.Instance.OnChangeLanguage -= UpdateLanguageText;
    }

    private void OnNetEvent(NetworkEvent netEvent)
    {
        DebugManager.Log("On authComponent handle event " + netEvent);
        if (netEvent == NetworkEvent.SERVER_DISCONNECT)
        {
            // An error already on screen means this failure was handled, so repeated disconnect
            // events are ignored.
            if (_cantConnectMessage.enabled)
            {
                return;
            }

            _cantConnectMessage.enabled = true;
            // Chooses between a server-down message and a check-your-connection message.
            if (MyNetwork.NetworkManager.Instance.IsInternetAvaible())
            {
                _cantConnectMessage.text = LanguageManager.GetText("serverOfflineEngineeringWorks") + "\n\n" +
                        LanguageManager.GetText("sorryForTemporaryInconvinience");
            }
            else
            {
                _cantConnectMessage.text = LanguageManager.GetText("Не удается установить соединение с сервером.") + "\n" +
                                LanguageManager.GetText("checkInternetConnection");
            }
            

            SetPossiblePlayOffline();
        }
        else if (netEvent == NetworkEvent.CONNECT_SUCCESS)
        {
            _cantConnectMessage.enabled = false;
            // Authentication is sent only once the connection is up, using the name and hash
            // captured when the button was clicked.
            MyNetwork.NetworkManager.Instance.Authentication(_playerHash, _playerUsername);
        }
    }
    #endregion
    
}
