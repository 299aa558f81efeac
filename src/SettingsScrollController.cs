/*
 * Tab-style switching between settings sections, where each button is paired with the section at
 * the same list index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SettingsScrollController : MonoBehaviour
{
    [SerializeField] private List<UIButton> buttons;
    [SerializeField] private List<GameObject> sectionWindow;

    void Start()
    {
        // Starts on the first section, with its button disabled as the selected tab and sections 1
        // and 2 hidden, so at least three sections are required.
        buttons.First().isEnabled = false;
        NGUITools.SetActive(sectionWindow[1], false);
        NGUITools.SetActive(sectionWindow[2], false);
        NGUITools.SetActive(buttons.Last().gameObject, true);
    }

    public void OnSelectWindow(UIButton clickedButton)
    {
       // A button that is not in the list gives -1, which enables every button and hides every
       // section.
       var clickedButtonId = buttons.IndexOf(clickedButton);
       for (var i = 0; i < buttons.Count; i++)
          {
              buttons[i].isEnabled = !(clickedButtonId == i);
          }
       for (var i = 0; i < sectionWindow.Count; i++)
       {
           NGUITools.SetActive(sectionWindow[i], clickedButtonId == i);
       }
    }
}
