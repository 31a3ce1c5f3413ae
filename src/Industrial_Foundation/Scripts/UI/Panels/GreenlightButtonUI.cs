/*
 * Makes the attached Button open a fixed community web page in the browser when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GreenlightButtonUI : MonoBehaviour 
{
    #region Implemented methods

    private void Start() 
	{
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=882334193");
        });
	}

    #endregion
}
