/*
 * Loads the hard-coded content table of localized texts into a static dictionary that any code can
 * read.
 */
using System.Collections.Generic;
using UnityEngine;
using TelnoFen.Utils;
using TelnoFen.MagicCraft;

namespace TelnoFen.MagicCraft.Content
{
	public class ContentMapHardCoded : ContentMapBase
	{
		public static Dictionary<string, LangTextsEntry> LangTexts;

		public override void Deserialize()
		{
			// The dictionary is replaced on every call and holds LangTextsEntry items from the
			// lang_texts section.
			LangTexts = this.ReadString<LangTextsEntry>("lang_texts");
		}
	}
}
