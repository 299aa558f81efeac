/*
 * Shows the tweened count as "count/need", with the need taken from the user's required
 * experience.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ExperienceInformer : MaterialInformer
{
	protected override void tweenOnUpdate(int newValue)
	{
		count = newValue;
		label.text = count + "/" + User.instance.needExp;
	}
}
