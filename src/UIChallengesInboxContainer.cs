/*
 * Rebuilds the pooled challenge list from a dictionary on each update. It clears first, then adds
 * every challenge keyed by its hash code.
 */
using System.Collections.Generic;

public class UIChallengesInboxContainer : UIContainerWithPool<UIDailyChallengeItem, DailyChallenge>
{
	public void UpdateContainer(Dictionary<string, DailyChallenge> challenges)
	{
		Clear();
		foreach (KeyValuePair<string, DailyChallenge> ch in challenges)
		{
			Add(ch.Value);
		}
	}

	protected override string GetKey(DailyChallenge origin)
	{
		return origin.GetHashCode().ToString();
	}
}
