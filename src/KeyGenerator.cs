/*
 * Returns a random int from 1,000,000,000 up to Int32.MaxValue minus one. The integer overload of
 * Random.Range excludes its maximum.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
public class KeyGenerator
{
    
     
    public static int GenerateXORKey()
    {
        int min = 1000000000;
        int max = Int32.MaxValue;
        return Random.Range(min, max);
    }
}
