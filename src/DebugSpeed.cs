/// <summary>
/// Num counts the entries and must stay last.
/// </summary>
public enum DebugSpeed {
	/// <summary>
	/// Order matters: Num counts the speeds.
	/// </summary>
	Normal, // keep these in the same order
	Fast,
	Faster,
	
	Num,
}
