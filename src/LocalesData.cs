/*
 * Holds one language's text table as a serializable string dictionary, filled from a stream of
 * lines of the form key,value.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
// Stvara objekat koji se kod sa informacijama o jeziku
public class LocalesData : ScriptableObject
{
    public SerializableDictionaryStrStr localeDictionary;
    public string curLanguage;

    // Punjenje 
    public void UpdateLanguage(Stream stream)
    {
        // Disposing the reader also closes the stream passed in, so callers cannot reuse it
        // afterwards.
        using (StreamReader reader = new StreamReader(stream))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Splitting into at most two parts keeps commas inside the value: greet,"Hi, you"
                // gives greet and "Hi, you" with its quotes still attached.
                string[] splitted = line.Split(new char[] { ',' }, 2);
                if (splitted.Length < 2)
                {
                    Debug.LogError("Lang = " + this.name + " line: " + splitted[0]);
                    continue;
                }
                int length = 0;
                try
                {
                    length = splitted[1].Length - 2;
                }
                catch
                {
                    Debug.LogError("Lang = " + this.name + " line: " + line);
                }
                // A value starting with a quote loses its first and last character, so "Hi, you"
                // becomes Hi, you; doubled quotes then collapse, so Say ""hi"" becomes Say "hi".
                if (length > 0 && splitted[1][0] == '\"')
                    splitted[1] = splitted[1].Substring(1, length);

                splitted[1] = splitted[1].Replace("\"\"", "\"");

                // A repeated key overwrites the earlier value, so later lines and later calls win.
                if (!localeDictionary.ContainsKey(splitted[0]))
                    localeDictionary.Add(splitted[0], splitted[1]);
                else
                    localeDictionary[splitted[0]] = splitted[1];
            }
        }
        Debug.Log(this.name + " isUpdate");
    }

    [ContextMenu("Test")]
    public void TestData()
    {
        foreach (KeyValuePair<string, string> l in localeDictionary)
        {
            Debug.LogWarning( l.Key + " " + l.Value);
        }
    }
}

[System.Serializable]
public class SerializableDictionaryStrStr : SerializableDictionary<string, string>
{ }
