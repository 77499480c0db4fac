/*
 * Asset holding one daily challenge's static settings, loaded by id from the settings bundle.
 */
using UnityEngine;

public class DailyChallengeSO : ScriptableObject {
    public string bundlesName;
    public string iconPath;
    public string descriptionTextKey;
	public string[] levels;
	public string completedQuestId = string.Empty;
    public string needfullBuildingId = string.Empty;
}
