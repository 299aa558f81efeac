/*
 * Adds two readers to the shared helper that pull values for each level out of devel.req: GetTimes
 * collects each level's time and GetEnergy each level's energy. Both return an empty map when
 * devel or req is absent, or when req fails isDataValid. Both key the result by the req keys
 * parsed as ints.
 */
using LitJson;
using UnityEngine;
using System.Linq;

public class HutJsonParserHelper : JsonParserHelper
{
    public HutJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
    
    public DictInt_Int GetTimes()
    {
        DictInt_Int dict = new DictInt_Int();

        // A missing part of the path returns an empty map rather than throwing.
        if (!dataToSearch.Keys.Contains("devel"))
        {
            return dict;
        }
        
        if (!dataToSearch["devel"].Keys.Contains("req"))
        {
            return dict;
        }

        if (!isDataValid(dataToSearch["devel"]["req"]))
        {
            return dict;
        }

        // For example, req {"1": {"time": 60}, "2": {"time": 120}} gives {1: 60, 2: 120}; a level
        // without a time field is simply absent.
        foreach (string k in dataToSearch["devel"]["req"].Keys)
        {
            foreach (string kReq in dataToSearch["devel"]["req"][k].Keys)
            {
                if (kReq == "time")
                {
                    try
                    {
                        // A non-numeric level key or value is stored as the pair 0 → 0 instead.
                        dict.Add(int.Parse(k), int.Parse(dataToSearch["devel"]["req"][k][kReq].ToString()));
                    }
                    catch
                    {
                        dict.Add(0, 0);
                    }
                }
            }
        }


        return dict;
    }

    public DictInt_Int GetEnergy()
    {
        DictInt_Int dict = new DictInt_Int();
        if (!dataToSearch.Keys.Contains("devel"))
        {
            return dict;
        }

        if (!dataToSearch["devel"].Keys.Contains("req"))
        {
            return dict;
        }

        if (!isDataValid(dataToSearch["devel"]["req"]))
        {
            return dict;
        }

        // Same walk as GetTimes, but it keeps the energy field of each level.
        foreach (string k in dataToSearch["devel"]["req"].Keys)
        {
            foreach (string kReq in dataToSearch["devel"]["req"][k].Keys)
            {
                if (kReq == "energy")
                {
                    try
                    {
                        dict.Add(int.Parse(k), int.Parse(dataToSearch["devel"]["req"][k][kReq].ToString()));
                    }
                    catch
                    {
                        // A non-numeric level key or value is stored as the pair 0 → 0 instead.
                        dict.Add(0, 0);
                    }
                }
            }
        }
        return dict;
    }
}
