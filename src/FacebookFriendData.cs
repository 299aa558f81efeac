using UnityEngine;

/// <summary>
///  class to store facebookdata
/// </summary>
public class FacebookFriendData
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
    /// Plain data holder with public, mutable fields.
    /// </summary>
    public FacebookFriendData(string aka, string uid, int level, string photoLink)
    {
        this.aka = aka;
        this.uid = uid;
        this.level = level;
        this.photoLink = photoLink;
    }

    /// <summary>
    /// Strings start empty rather than null and level starts at 0, so fields read before they are
    /// filled give empty values.
    /// </summary>
    public FacebookFriendData()
    {
        this.aka = string.Empty;
        this.uid = string.Empty;
        this.level = 0;
        this.photoLink = string.Empty;
    }

    /// <summary>
    /// Example output with an empty link: "aka:x uid:42 level:3 photolink:".
    /// </summary>
    public override string ToString()
    {
        return "aka:" + aka + " uid:" + uid + " level:" + level + " photolink:" + photoLink;
    }

}
