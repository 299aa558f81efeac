/// <summary>
/// Sids the code treats specially: the event zoner and its cauldron, and the materials that are
/// always counted in the statistics.
/// </summary>
public enum SpecialSid
{
    need = 1101,
    droid = 1102,
    blueprint = 1103,
    alien = 1104,
    tBarEvent = 1105,
    tBareventCauldronOff = 1106
}
