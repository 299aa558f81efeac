/*
 * Shows the player's prestige from PrestigeManager instead of a stock amount. It redraws on
 * prestige updates as well as stock updates.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PrestigeInformer : MaterialInformer
{
	protected override void OnEnable()
	{
		base.OnEnable();
		PrestigeManager.instance.OnPrestigeUpdate += OnPrestigeUpdate;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// PrestigeManager.instance may be null here, in which case unsubscribing is skipped.
		if (PrestigeManager.instance != null)
		{
			PrestigeManager.instance.OnPrestigeUpdate -= OnPrestigeUpdate;
		}
	}

	private void OnPrestigeUpdate(object sender, EventArgs e)
	{
		Redraw();
	}

	protected override int GetCount()
	{
		return PrestigeManager.instance.MyPrestige;
	}
}
