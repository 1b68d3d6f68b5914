/// <summary>
/// Plain data holder with four settable properties: No, Name, Count and Level.
/// </summary>
public class HighScoreModel
{
	public int No { get; set; }

	public string Name { get; set; }

	public int Count { get; set; }

	public int Level { get; set; }
}
