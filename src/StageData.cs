/*
 * Inspector-set stage data: event path, unlock requirements, and default and English names and
 * tips.
 */
using UnityEngine;

public class StageData : MonoBehaviour {
	public string evePath;
	public string keyStageName = string.Empty;
	[Range(0, 50)] public int keyStageCount;
	[TextArea(5, 8)] public string tipsText;

	[Space(16)]
	public string englishStageName;
	[TextArea(5, 8)] public string tipsTextENG;
}
