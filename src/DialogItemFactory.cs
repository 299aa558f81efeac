/*
 * Creates dialog bubbles under this object, alternating left and right prefabs. Each enable starts
 * again with the left one.
 */
using UnityEngine;

public class DialogItemFactory : MonoBehaviour
{
    [SerializeField]
    private GameObject central;
    [SerializeField]
    private GameObject left;
    [SerializeField]
    private GameObject right;
    
    private bool _isLeft;

    private void OnEnable()
    {
        _isLeft = true;
    }

    public DialogItemComponent GetDialogItemComponent()
    {
        GameObject go = null;
        if (_isLeft)
        {
            go = NGUITools.AddChild(gameObject, left);
        }
        else
        {
            go = NGUITools.AddChild(gameObject, right);
        }

        // Every new bubble starts at the same local position before it is tweened.
        go.transform.localPosition = new Vector3(0, -800, 0);

        // Flips the side so the next bubble uses the other prefab.
        _isLeft = !_isLeft;

        return go.GetComponent<DialogItemComponent>();
    }
}
