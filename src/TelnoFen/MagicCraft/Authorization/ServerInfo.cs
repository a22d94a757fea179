/*
 * The realms and characters read from one servers reply, each keyed by its id.
 */
using System.Collections.Generic;
using System.Text;

namespace TelnoFen.MagicCraft.Authorization
{
	public class ServerInfo
	{
		public Dictionary<string, RealmData> realms = new Dictionary<string, RealmData>();
		public Dictionary<string, CharacterData> characters = new Dictionary<string, CharacterData>();

		public override string ToString()
		{
			var text = new StringBuilder("Realms:");
			foreach (var realm in realms.Values)
			{
				text.AppendFormat(" [{0} {1} {2}: {3} characters]", realm.id, realm.name, realm.location, realm.Characters.Count);
			}
			return text.ToString();
		}
	}
}
