/*
 * Wraps a unit's formula id list as a string collection. The constructor stores a new list on the
 * data when it has none and shares that list, so changes show on both sides. Before any access,
 * the indexer pads an empty list with one empty string and sets IsEmpty, so index 0 of an empty
 * list gives "" instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UnitFormulaIndexer : IEnumerable<string>
{
    List<string> formulaId;

    public UnitFormulaIndexer (UnitData data)
    {
        data.formulaId = data.formulaId ?? new List<string>();
        this.formulaId = data.formulaId;
    }

    /// <summary>
    /// Does not pad, so an empty list reports 0 until the indexer is used, then 1.
    /// </summary>
    public int Count
	{
		get
		{
            return this.formulaId.Count;
		}
	}

    /// <summary>
    /// Set only by the indexer's padding; Add, Clear and RemoveAt leave it unchanged.
    /// </summary>
    public bool IsEmpty;

	public string this[int i] {
		get
		{
			MakeEmptyList ();
            return this.formulaId [i];
		}

		set
        {
			MakeEmptyList ();
            this.formulaId [i] = value;
		}
	}

	bool IsListEmpty()
	{
		return this.formulaId.Count == 0;
	}

	void MakeEmptyList()
	{
        var isEmpty = this.IsListEmpty();
        if (isEmpty == false)
        {
            return;
        }

        this.formulaId.Add(string.Empty);
        this.IsEmpty = true;
	}

	public void Add(string formulaSid)
	{
        this.formulaId.Add(formulaSid);
	}

    public void Clear()
    {
        this.formulaId.Clear();
    }

    public void RemoveAt(int index)
    {
        this.formulaId.RemoveAt(index);
    }

    /// <summary>
    /// Returns a new list, so changes to it do not reach the data's list.
    /// </summary>
    public List<string> Clone()
    {
        return this.formulaId.Select(item => (string)item.Clone()).ToList();
    }

    public IEnumerator<string> GetEnumerator()
    {
        return this.formulaId.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
