/*
 * Shows the tweened count as "count/limit", with the limit taken from the stock's energy limit.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class EnergyInformer : MaterialInformer
{
	protected override void tweenOnUpdate(int newValue)
	{
		count = newValue;
		label.text = count + "/" + Stock.instance.energyLimit;
	}
}
