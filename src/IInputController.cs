/*
 * Input source exposing a position plus GetDown, GetUp and GetStatus flags.
 */
using UnityEngine;

public interface IInputController {

    Vector3 InputPosition { get; }
    bool GetDown { get; }
    bool GetUp { get; }
    bool GetStatus { get; }


}
