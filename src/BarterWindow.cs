using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The barter hut's window: one row per barter offer; opened with a "target" material, it shines the
/// row that gives it.
/// </summary>
public class BarterWindow : Window
{
	[SerializeField] private GameObject barterItemPrefab;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		foreach (var data in GameData.GetModel<GameDataModel.BarterDataModels>()._barterData.Values)
		{
			GameObject item = NGUITools.AddChild(grid, barterItemPrefab);
			BarterItem barterItem = item.GetComponent<BarterItem>();
			barterItem.Init(data);
			objectsToClear.Add(item);
			if (contentParams != null && contentParams.ContainsKey("target") && data.Outs.First().Key == (int)contentParams["target"])
				StartCoroutine(barterItem.ShineItem());
		}
		grid.GetComponent<UIGrid>().Reposition();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		ClearObjects();
	}
}
