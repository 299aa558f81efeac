/// <summary>
/// Lazily created single shared instance holding one Sid string; HelpManager fills it with a
/// pending help target and Clear empties it.
/// </summary>
public class HelpBuffer
{
    private static HelpBuffer _instance;
    private HelpBuffer() { }
    public static HelpBuffer Instance {
        get {
            if (_instance == null) {
                _instance = new HelpBuffer();
            }
            return _instance;
        }
    }
    public string Sid{ get; set; }
    public void Clear()
    {
        Sid = string.Empty;
    }
}
