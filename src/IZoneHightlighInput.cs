/*
 * Zone highlight input with setup, teardown and an input check step.
 */
using UnityEngine;

public interface IZoneHightlighInput
{
    void Init();

    void OnDestroy();

    void CheckInput();
}
