/*
 * Plain data holder for a replay: id, version and serialized result text.
 */
namespace Messages
{
	public class BattleReplayMetaData
	{
		public string id;
		public string version;
		public string serializedResult;
	}
}
