/*
 * Serializable pair of ints, A and B, for Unity-serialized data.
 */
using System;

namespace GameDataModel
{
    [Serializable]
    public struct TupleIntInt
    {
        public int A;
        public int B;
    }
}
