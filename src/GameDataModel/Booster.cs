/*
 * Serializable booster entry with the same material, count and percent fields as Award.
 */
using System;
using UnityEngine;

namespace GameDataModel
{
    [Serializable]
    public struct Booster
    {
        [SerializeField]
        public int material;
        [SerializeField]
        public int count;
        [SerializeField]
        public int percent;
    }
}
