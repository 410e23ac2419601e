/*
 * Exposes the injected Settings, filled in from the inspector, as read-only properties so other
 * classes can read tuning values without changing them. Each getter reads the live Settings field,
 * so changes to that object show through.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class PlayerSettings
{
    [Inject]
    private Settings _settings;

    /// <summary>
    /// ThirdPartyManager.ResetSettings uses this as the default move sensitivity and RewindInterval
    /// as the default rewind sensitivity.
    /// </summary>
    public float DelataSensitivity
    {
        get { return _settings.delataSensitivity; }
    }

    public float RewindTime
    {
        get { return _settings.rewindTime; }
    }

    public float RewindInterval
    {
        get { return _settings.rewindInterval; }
    }

    public float DestroyStartTime
    {
        get { return _settings.destroyStartTime; }
    }

    public float DestroyInterval
    {
        get { return _settings.destroyInterval; }
    }
	
    public List<int> StageList
	{
		get { return _settings.stageList; }
	}
	
    public int BossPerStage
    {
        get { return _settings.bossPerStage; }
    }
	
    public int InterstitialInterval
    {
        get { return _settings.interstitialInterval; }
    }
	
    public int InterstitialStartStage
    {
        get { return _settings.interstitialStartStage; }
    }
	
	public int NormalMapCount
	{
		get { return _settings.normalMapCount; }
	}

    public float ChallengeCountDown
    {
        get { return _settings.challengeCountDown; }
    }

    public int MaxMazeSize
    {
        get { return _settings.maxMazeSize; }
    }

    /// <summary>
    /// Serializable so the values can be edited in the inspector; the Header groups maxMazeSize and
    /// every field after it under "Editable".
    /// </summary>
    [System.Serializable]
    public class Settings
    {
		public float delataSensitivity;

        public float rewindInterval;

        public float rewindTime;

        public float destroyStartTime;

        public float destroyInterval;

        public int bossPerStage;

        [Header("Editable")]
        public int maxMazeSize;

        public int interstitialInterval;
		
		public int interstitialStartStage;
		
		public int normalMapCount;

        public float challengeCountDown;
		
		public List<int> stageList;
    }
}
/// <summary>
/// A static value read without injection, unlike the Settings-backed values above.
/// </summary>
public static class Const
{
    public static int challengeMapCount = 50;
}
