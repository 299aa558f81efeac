/*
 * Data that can write itself out through Write.
 */
using UnityEngine;

public interface IData {

    void Write();
}
