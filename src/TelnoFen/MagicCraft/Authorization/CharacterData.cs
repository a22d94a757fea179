/*
 * One character of the signed-in user: its id, name (empty for a guest character) and realm.
 */
namespace TelnoFen.MagicCraft.Authorization
{
	public class CharacterData
	{
		public string characterId;
		public string name;
		public string realmId;
	}
}
