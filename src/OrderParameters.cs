/*
 * Serializable order parameters for one material: a count range, energy, two reward coefficients
 * and a description. It also has a difficulty tier from 1 (EASY) to 4 (VERY_HARD), which defaults
 * to EASY.
 */
using System;

[Serializable]
public class OrderParameters
{
    public const int EASY = 1;
    public const int MEDIUM = 2;
    public const int HARD = 3;
    public const int VERY_HARD = 4;

    public int materialSid;
    public int countFrom;
    public int countTo;
    public int materialEnergy;
    public float expCoof;
    public float coinsCoof;

    public string description = string.Empty;
    public int tier = EASY;
}
