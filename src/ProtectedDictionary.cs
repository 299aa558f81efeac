using System.Collections.Generic;

/// <summary>
/// Sid-to-count map whose stored values are XORed with a per-instance key, like the stock, so the
/// plain counts never sit in memory. GetDictionary returns a decoded copy.
/// </summary>
public class ProtectedDictionary
{
    private readonly Dictionary<int, int> encoded = new Dictionary<int, int>();
    private readonly int xorKey;

    public ProtectedDictionary()
    {
        xorKey = KeyGenerator.GenerateXORKey();
    }

    /// <summary>
    /// Adding a sid that is already there adds to its count.
    /// </summary>
    public void Add(int sid, int count)
    {
        int current;
        if (encoded.TryGetValue(sid, out current))
        {
            encoded[sid] = ((current ^ xorKey) + count) ^ xorKey;
        }
        else
        {
            encoded.Add(sid, count ^ xorKey);
        }
    }

    public Dictionary<int, int> GetDictionary()
    {
        var decoded = new Dictionary<int, int>();
        foreach (var pair in encoded)
        {
            decoded.Add(pair.Key, pair.Value ^ xorKey);
        }
        return decoded;
    }
}
