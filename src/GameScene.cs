using UnityEngine;

public enum GameScene
{
    APP,
    MAIN_MENU,
    BATTLE
}
