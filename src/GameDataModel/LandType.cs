/*
 * Serializable kind of land: ordinary lands or an expedition.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public enum LandType
    {
        Lands,
        Expedition
    }
}
