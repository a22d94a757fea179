/*
 * One realm (game server) from the servers list, its characters, and the url its requests go to
 * once entered.
 */
using System.Collections.Generic;

namespace TelnoFen.MagicCraft.Authorization
{
	public class RealmData
	{
		public string id;
		public string name;
		public string location;
		public string url;

		public List<CharacterData> Characters = new List<CharacterData>();
	}
}
