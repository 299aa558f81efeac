/*
 * Extension helpers on LitJson JsonData for reading integers. GetZeroInt parses the first array
 * element. CanGetZero reports ahead of time whether that parse will succeed, and GetInt reads a
 * named field and falls back to 0.
 */
using LitJson;
using System;
using UnityEngine;

public static class JsonDataExtended
{
    /// <summary>
    /// Performs no checks of its own. Pair it with CanGetZero(typeof(int)), since int.Parse fails
    /// on text that is not an integer.
    /// </summary>
    public static int GetZeroInt(this JsonData data)
    {
        JsonData forInt = data[0];
        return int.Parse(forInt.ToString());
    }

    public delegate bool CheckForConcreteType(JsonData data);

    static private CheckForConcreteType checkForIntCallback;

    /// <summary>
    /// Shape check used by the typed overload: the data must be an array with at least one element.
    /// </summary>
    static private bool CanGetZero(JsonData data)
    {
        if (data.IsArray == false)
            return false;
        if (data.Count <= 0)
            return false;
        return true;
    }

    static private bool CheckForInt(JsonData data)
    {
        JsonData forInt = data[0];
        int buffer = 0;
        if (int.TryParse(forInt.ToString(), out buffer) == false)
            return false;
        return true;
    }

    /// <summary>
    /// Only int has a checker. Every other type gets null, so the typed CanGetZero returns false
    /// for it.
    /// </summary>
    public static CheckForConcreteType GetConcreteCheckFunc(Type convertedType)
    {
        if (convertedType == typeof(int))
            return new CheckForConcreteType(CheckForInt);
        return null;
    }

    /// <summary>
    /// Example with typeof(int): ["12", 3] passes both checks and returns true, while [] or ["x"]
    /// returns false.
    /// </summary>
    public static bool CanGetZero(this JsonData data, Type convertedType)
    {
        if (!CanGetZero(data))
            return false;
        CheckForConcreteType concreteCheck = GetConcreteCheckFunc(convertedType);
        if(concreteCheck == null)
            return false;
        return concreteCheck(data);
    }

    /// <summary>
    /// Returns 0 when the field is missing or its text does not parse. For example, {"begin":"abc"}
    /// gives 0 and {"begin":120} gives 120.
    /// </summary>
    public static int GetInt(this JsonData data, string field)
    {
        int rez = 0;
        if(!data.Keys.Contains(field))
            return rez;
        JsonData forInt = data[field];
        int.TryParse(forInt.ToString(), out rez);
        return rez;
    }
}
