using UnityEngine;

/// <summary>
/// Holds the friend placeholder pictures set in the scene, hands them to UniversalFriendItem and
/// sets friend photos through it. Also holds the picture of the built-in offline friend.
/// </summary>
public class UniversalFriendManager : MonoBehaviour
{
    /// <summary>
    /// Same members in the same order as UniversalFriendItem.stateIcon.
    /// </summary>
    public enum stateIcon
    {
        DEFAULTFBICON,
        DOWNLOADING,
        DEFAULT
    }

    /// <summary>
    /// Same members in the same order as UniversalFriendItem.additionalState.
    /// </summary>
    public enum additionalState
    {
        QUESTIONMARK,
        ADDICON,
        NONE
    }

    private static UniversalFriendManager _instance;

    public Texture offlineFriendSprite;

    [SerializeField] private Texture defaultFBSprite;
    [SerializeField] private Texture downloadingSprite;
    [SerializeField] private Texture defaultSprite;
    [SerializeField] private Texture defaultAddSprite;
    [SerializeField] private Texture defaultQuestionMark;

    /// <summary>
    /// Finds the scene instance or creates a bare GameObject with one, so this never returns null;
    /// a created one has no pictures.
    /// </summary>
    public static UniversalFriendManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UniversalFriendManager>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("UniversalFriendManager").AddComponent<UniversalFriendManager>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        UniversalFriendItem.SetTextures(defaultFBSprite, downloadingSprite, defaultSprite, defaultAddSprite, defaultQuestionMark);
    }

    public void SetPhoto(UITexture photo, stateIcon state, additionalState addState = additionalState.NONE)
    {
        UniversalFriendItem.SetPhoto(photo, (UniversalFriendItem.stateIcon) state, (UniversalFriendItem.additionalState) addState);
    }
}
