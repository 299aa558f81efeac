/// <summary>
/// Holds a condition source name and a flag for disabling the inspector.
/// </summary>
public struct ConditionalStruct {
	public string ConditionalSource;
	public bool DisableInspector;
	
	public ConditionalStruct(string conditionalSource, bool disableInspector) {
		ConditionalSource = conditionalSource;
		DisableInspector = disableInspector;
	}
}
