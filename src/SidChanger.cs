/*
 * Editor utility, started from the component's context menu, that rewrites sid values in a text
 * file under the project data folder. It first builds an old-to-new sid map from a second text
 * file. It then replaces each "sid":"<old> prefix in the target text and writes the result back
 * over the same file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class SidChanger : MonoBehaviour
{
    public string NameTextWithSids, NameTextWhereNeedChangeSid;

    [ContextMenu("Tancevat s bubnom")]
    public void DoMagic()
    {
        string[] oldInfo = File.ReadAllLines(Application.dataPath + "/" + NameTextWithSids + ".txt");
        Dictionary<int, int> oldNew = new Dictionary<int, int>();
        foreach (var str in oldInfo)
        {
            // For the line "[12] (34)", the bracket split gives "12", which parses; the
            // parenthesis split gives "34", so 12 maps to 34. Every bracketed number on a line
            // pairs with every parenthesized number, and a repeated old sid makes Add throw.
            var parts = str.Split(new char[] { '[', ']' });
            foreach (var part in parts)
            {
                int oldSid;
                if (int.TryParse(part.Trim(), out oldSid))
                {
                    var newParts = str.Split(new char[] { '(', ')' });
                    foreach (var newPart in newParts)
                    {
                        int newSid;
                        if (int.TryParse(newPart.Trim(), out newSid))
                        {
                            oldNew.Add(oldSid, newSid);
                        }
                    }
                }
            }
        }


        string allNewInfo = File.ReadAllText(Application.dataPath + "/" + NameTextWhereNeedChangeSid + ".txt");
        foreach (var item in oldNew)
        {
            allNewInfo = allNewInfo.Replace("\"sid\":\"" + item.Key, "\"sid\":\"" + item.Value);
        }

        File.WriteAllText(Application.dataPath + "/" + NameTextWhereNeedChangeSid + ".txt", allNewInfo);
    }
}
