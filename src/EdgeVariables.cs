/*
 * Serializable holder for minimum and maximum x and y edge values.
 */
using System;
using UnityEngine;
[Serializable]
public class EdgeVariables
{
	public float EdgeXmin;

	public float EdgeXmax;

	public float EdgeYmin;

	public float EdgeYmax;
}
