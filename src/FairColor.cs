/// <summary>
/// Цвет ярлычка на странице ярмарки
/// </summary>
public enum FairColor
{
    /// <summary>
    /// Желтый
    /// </summary>
    YELLOW_TAB = 1,
    /// <summary>
    /// Красный
    /// </summary>
    RED_TAB = 2,
    /// <summary>
    /// Зеленый
    /// </summary>
    GREEN_TAB = 3,
    /// <summary>
    /// Values start at 1, so the default zero matches no member.
    /// </summary>
    BLUE = 4
}
