/*
 * Raises OnClick with true on each click; the empty default handler lets the event fire with no
 * subscribers.
 */
using UnityEngine;

[RequireComponent(typeof(Workers.TechnoController), typeof(PersonageView))]
public class PersonageModel : Workers.TechnoModel
{
    public event System.Action<bool> OnClick = a => { };

    public override void Clicked()
    {
        this.OnClick(true);
    }
}
