/// <summary>
/// Recipe ingredients that are not shown as ingredient tiles but in the workers panel.
/// </summary>
public static class NonUiResource
{
    public enum MaterialSid
    {
        Silver = Stock.WorkersEnergy,
        Worker = Stock.Worker
    }
}
