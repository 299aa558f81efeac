/*
 * On click, loads the scene named "Editor_Island" followed by the label's text.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {

    public UILabel levelNum;       

    private void OnClick()
    {
        Application.LoadLevel("Editor_Island" + levelNum.text);
    }
}
