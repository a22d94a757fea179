/*
 * A localized text record read from content, keyed by its id.
 */
namespace TelnoFen.MagicCraft.Content
{
	public class LangTextsEntry : ContentItem
	{
		public string id;
		public string text;

		public override void Deserialize()
		{
			base.Deserialize();
			id = TryGetString("id");
			text = TryGetString("text");

			// Using id as the string key lets the map index texts by id.
			stringKey = id;
		}
	}
}
