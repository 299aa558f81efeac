/*
 * Panel actions confirm, rotate, cancel and delete, with subscribe and unsubscribe hooks.
 */
using UnityEngine;

public interface IPanelEvents
{
    void Confirm();

    void Rotate();

    void Cancel();

    void Delete();

    void Subscribe();

    void Unsubscribe();
}
