/*
 * Drives a tutorial hero sprite: it plays the stand-up animation, shows or hides the speech box
 * through the dialog manager, and can swap in a spawned copy. SwitchToFake hides this sprite by
 * making its color transparent and places a copy under the same parent, with the same local
 * position, rotation and sorting order. SwitchToReal shows this sprite again and hides the copy,
 * so SwitchToFake must have run first. OnDestroy removes the copy and restores the color.
 */
using UnityEngine;

public class TutorialHero : MonoBehaviour
{
    Animator animator;
    GameObject tutorialHero; 

    void OnEnable()
    {
        // Fetched on each enable, so StandUp needs the object to have been enabled at least once.
        animator = GetComponent<Animator>();
    }

    public void StandUp()
    {
        animator.SetTrigger("StandUp");
    }

    public void ShowDialogBox (string message) 
    {
        UnitDialogBox dialogBox = GetComponent<UnitDialogBox>();

        // Shows the message with a time of 3 and the same trailing flag that SayAct passes as
        // skipEnabled.
        TalkDialogManager.Instance.ShowDialog(message, dialogBox, 3, true);
    }

    public void HideDialogBox()
    {
        if (GetComponent<UnitDialogBox>() != null)
        {
            GetComponent<UnitDialogBox>().KillDialogManually();
        }
    }

    public void SwitchToFake()
    {
        GetComponent<SpriteRenderer>().color = new Color32(0, 0, 0, 0);

        tutorialHero = Instantiate(TutorialResources.instance.tutorialHero);
        tutorialHero.name = "FakeHero";
        tutorialHero.transform.parent = transform.parent;
        tutorialHero.transform.localRotation = transform.localRotation;
        tutorialHero.transform.localPosition = transform.localPosition;
        tutorialHero.GetComponent<SpriteRenderer>().sortingOrder = this.GetComponent<SpriteRenderer>().sortingOrder;
    }

    public void SwitchToReal()
    {
        GetComponent<SpriteRenderer>().color = Color.white;
        tutorialHero.GetComponent<SpriteRenderer>().color = new Color32(0, 0, 0, 0);
    }

    void OnDestroy()
    {
        Destroy(tutorialHero);
        GetComponent<SpriteRenderer>().color = Color.white;
    }
}
