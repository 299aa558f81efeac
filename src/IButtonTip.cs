/*
 * Exposes the button GameObject used for a tip.
 */
using UnityEngine;

public interface IButtonTip
{
    GameObject GetButtonForTip { get; }
}
