namespace VelveNo.DDay.DataModels
{
	/// <summary>
	/// Kind of island a combat is fought on, one for each island model (PlayerIsland, NpcIsland, ...).
	/// </summary>
	public enum IslandBaseType
	{
		Player,
		Npc,
		Resource,
		Diamond,
		Hafuman
	}
}
