/// <summary>
/// The valuables shop that the daily quest window opens with no parameters.
/// </summary>
public class ValuablesShopWindow : Window
{
}
