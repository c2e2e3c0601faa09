/*
 * Keeps the player's progress (cleared stages, selected chapter) and settings (volumes, language)
 * in one shared instance, which GetInstance creates on first use, and the static wrappers forward
 * to it. Load runs before the first scene loads: it replaces the instance with the object stored
 * under "PlayerData" and applies its volumes to Sound. Save first copies Sound's current volumes
 * in, then stores the instance. Delete clears the store and starts over with defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerData {
    public static PlayerData singleton = null;

    public int selectedChapter              = 0;
    public List<string> stageClearFlags  = new List<string>();
    public float bgmVolume                  = 1.0f;
    public float seVolume                   = 1.0f;
    public string languageSetting           = "JPN";

    static public PlayerData GetInstance()
    {
	    return singleton ?? (singleton = new PlayerData());
    }
	
	// ステージクリア数
	static public int StageClearCount
	{
		get { return singleton.stageClearFlags.Count; }
	}
	
	static public bool IsStageCleared(string stage)
	{
		return GetInstance()._IsStageCleared(stage);
	}
	bool _IsStageCleared(string stage)
	{
		return stageClearFlags.Contains(stage);
	}

	static public void SetStageClearFlag(string stage)
	{
		GetInstance()._SetStageClearFlag(stage);
	}
	void _SetStageClearFlag(string stage)
	{
		// Duplicates are skipped, so StageClearCount counts distinct stage names.
		if(stageClearFlags.Contains(stage) == false)
		{
			stageClearFlags.Add(stage);
		}
	}
	
	// 言語設定
	static public string Language
	{
		get{return singleton.languageSetting;}
		set{singleton.languageSetting = value;}
	}
	
	static public void Save(){
		GetInstance()._Save();
	}
	void _Save(){
		
		// Volumes are read back from Sound at save time, so the stored values match what is
		// playing now.
		bgmVolume = Sound.GetInstance().bgmVolumeLevel;
		seVolume = Sound.GetInstance().seVolumeLevel;
		
		SaveData.SetClass("PlayerData", singleton);
		SaveData.Save();
		Debug.Log("セーブしました");
	}
	
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static public void Load() {
		singleton = SaveData.GetClass("PlayerData", new PlayerData ());
		
		// The volumes are applied right after loading, so sound matches the stored settings before
		// any scene plays.
		Sound.SetBgmVolume(singleton.bgmVolume);
		Sound.SetSeVolume(singleton.seVolume);
    }
	
	static public void Delete()
	{
		SaveData.Clear();
		SaveData.Save();
		
		UnitMgr.DestroyAll(Unit3D.uParty.Ally);

        // The new defaults exist only in memory until Save is called.
        singleton = new PlayerData ();
	}
}
