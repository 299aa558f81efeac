/*
 * Caves window input: string-keyed int maps of items, rewards and boosters.
 */
using System.Collections.Generic;

public struct CavesWindowParam
{
    public Dictionary<string, int> items;
    public Dictionary<string, int> rewards;
    public Dictionary<string, int> boster;
}
