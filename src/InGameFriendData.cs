using UnityEngine;

/// <summary>
/// Ingame friend dat for friendsmanager
/// </summary>
public class InGameFriendData
{

    /// <summary>
    ///  facebook name of the user
    /// </summary>
    public string aka;
    /// <summary>
    ///  facebook id of the user
    /// </summary>
    public string uid;
    /// <summary>
    ///  level of the user
    /// </summary>
    public int level;

    /// <summary>
    ///  weblink for image
    /// </summary>
    public string photoLink;

    /// <summary>
    /// Same fields and layout as FacebookFriendData, but a separate type with no conversion between
    /// the two.
    /// </summary>
    public InGameFriendData(string aka, string uid, int level, string photoLink)
    {
        this.aka = aka;
        this.uid = uid;
        this.level = level;
        this.photoLink = photoLink;
    }

    /// <summary>
    /// Strings start empty rather than null and level starts at 0.
    /// </summary>
    public InGameFriendData()
    {
        this.aka = string.Empty;
        this.uid = string.Empty;
        this.level = 0;
        this.photoLink = string.Empty;
    }

    /// <summary>
    /// Same format as FacebookFriendData.ToString, e.g. "aka:x uid:42 level:3 photolink:".
    /// </summary>
    public override string ToString()
    {
        return "aka:" + aka + " uid:" + uid + " level:" + level + " photolink:" + photoLink;
    }

}
