/// <summary>
/// Statistics collector with Initialize, StartCollect and StopCollect methods.
/// </summary>
public interface IStatisticCollector
{
    void Initialize();
    void StartCollect();
    void StopCollect();
}
