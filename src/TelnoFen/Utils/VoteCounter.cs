/*
 * Merges on/off requests from several applicants. Each applicant keeps its last vote; one vote
 * for mainAnchor decides the result, and with no such vote (or no votes) the result is the
 * opposite of mainAnchor.
 */
using System.Collections.Generic;

namespace TelnoFen.Utils
{
	public class VoteCounter
	{
		public bool mainAnchor;

		readonly Dictionary<object, bool> votes_ = new Dictionary<object, bool>();

		/// <summary>
		/// Records the applicant's vote and returns the merged result.
		/// </summary>
		public bool SetEnable(object applicant, bool value)
		{
			votes_[applicant] = value;
			return votes_.ContainsValue(mainAnchor) ? mainAnchor : !mainAnchor;
		}
	}
}
