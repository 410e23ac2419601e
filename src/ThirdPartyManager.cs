/*
 * Bridges gameplay to sound, haptics, ads and Facebook analytics. Start copies saved preferences
 * from DataManager into reactive properties and only then subscribes, so every later change is
 * written back, and a no-ads purchase also hides the banner and the lobby button. The play and
 * trigger methods check the mute flags before calling the audio and vibration handlers.
 * Interstitials are gated by the no-ads flag and a cooldown flag, and the Facebook SDK is set up
 * at initialisation and on each resume.
 */
using UnityEngine;
using Zenject;
using UnityEngine.Purchasing;
using UniRx;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class ThirdPartyManager : MonoBehaviour, IDisposable, IInitializable
{
	[Inject]
	private VibrationsHandler _vibrationsHandler;
	[Inject]
	private DataManager _dataManager;
	[Inject]
	private PlayerSettings _playerSettings;
	[Inject]
	private AudioHandler _audioHandler;
	[Inject]
	private MaxMediation _maxMediation;
	[Inject]
	private LobbyUI _lobbyUI;
	
	public BoolReactiveProperty isNoads = new BoolReactiveProperty();
	public BoolReactiveProperty soundDisabled = new BoolReactiveProperty();
	public BoolReactiveProperty hapticDisabled = new BoolReactiveProperty();
	public FloatReactiveProperty moveSensitivity = new FloatReactiveProperty();
	public FloatReactiveProperty rewindSensitivity = new FloatReactiveProperty();
	
	private DateTime _lastInterstialShowTime = DateTime.Now;
	private bool _adBlocked;
	
    public void Dispose()
    {
    }

    public void Initialize()
    {
		_InitFB();
    }
	
	private void OnApplicationPause(bool pauseStatus) {
		if(!pauseStatus) {
			_InitFB();
		}
	}
	
	private void Start()
	{
		isNoads.Value = _dataManager.IsNoAds;
		
		if (isNoads.Value)
		{
			_maxMediation.HideBanner();
		}
		
		hapticDisabled.Value = _dataManager.DisabledHaptic;
		
        soundDisabled.Value = _dataManager.DisabledSound;
		
		// Without a saved key, each sensitivity starts at 1.0.
		if (!_dataManager.HasKey("moveSensitivity"))
		{
			moveSensitivity.Value = 1.0f;
		}
		else
		{
			moveSensitivity.Value = _dataManager.MoveSensitivity;
		}
		
		if (!_dataManager.HasKey("rewindSensitivity"))
		{
			rewindSensitivity.Value = 1.0f;
		}
		else
		{
			rewindSensitivity.Value = _dataManager.RewindSensitivity;
		}
		
		// Subscribing after loading means each handler first sees the loaded value, not a default.
		// From then on every change is persisted, and turning no-ads on also hides the banner and
		// the lobby button.
		isNoads.Subscribe((bool value) =>
		{
			_dataManager.IsNoAds = value;
			
			if (value)
			{
				_maxMediation.HideBanner();
				_lobbyUI.RemoveNoAdsBtn();
			}
		});
		
		hapticDisabled.Subscribe((bool value) =>
		{
			_dataManager.DisabledHaptic = value;
		});
		
		soundDisabled.Subscribe((bool value) =>
		{
			_dataManager.DisabledSound = value;
		});
		
		moveSensitivity.Subscribe((float value) =>
		{
			_dataManager.MoveSensitivity = value;
		});
		
		rewindSensitivity.Subscribe((float value) =>
		{
			_dataManager.RewindSensitivity = value;
		});
		
		// Ads are blocked from launch until the callback given to SomeUtils.timer with
		// InterstitialInterval clears the flag.
		_adBlocked = true;
		
		SomeUtils.timer(this, _dataManager.InterstitialInterval, () =>
		{
			_adBlocked = false;
		});
	}
	
    /// <summary>
    /// Restores the sensitivities from PlayerSettings; the subscriptions set up in Start persist
    /// the new values.
    /// </summary>
    public void ResetSettings()
    {
		moveSensitivity.Value = _playerSettings.DelataSensitivity;
		rewindSensitivity.Value = _playerSettings.RewindInterval;
    }

    public void PlayMoveSound()
    {
        if (soundDisabled.Value)
        {
            return;
        }

        _audioHandler.PlayMove();
    }

    /// <summary>
    /// The stage-clear event is logged before the mute check, so it is sent even when sound is off.
    /// </summary>
    public void PlaySuccessSound()
    {
        FBClearStageLog(_dataManager.CurrentStage);
		
		if (soundDisabled.Value)
        {
            return;
        }

        _audioHandler.PlaySuccess();
    }
	
    public void PlayFailSound()
    {
        if (soundDisabled.Value)
        {
            return;
        }

        _audioHandler.PlayFail();
    }

    public void TriggerLightImpact()
    {
        if (hapticDisabled.Value)
        {
            return;
        }
        
        _vibrationsHandler.TriggerLightImpact();
    }

    public void TriggerSuccess()
    {
        if (hapticDisabled.Value)
        {
            return;
        }

        _vibrationsHandler.TriggerSuccess();
    }

    public void TriggerFail()
    {
        if (hapticDisabled.Value)
        {
            return;
        }

        _vibrationsHandler.TriggerFailure();
    }
	
	/// <summary>
	/// Setting isNoads fires the subscription from Start, which persists the purchase and hides the
	/// banner and the lobby button.
	/// </summary>
	public void OnPurchaseSuccess(Product product)
    {
		isNoads.Value = true;
    }
	
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
	}
	
	/// <summary>
	/// Skips ads for no-ads users and during the cooldown. A shown interstitial sets the block, and
	/// only OnShownInterstial starts the timer that lifts it.
	/// </summary>
	public void TryShowInterstial()
	{
		if (isNoads.Value)
		{
			return;
		}
		
		if (_adBlocked)
		{
			return;
		}
		
		if (_maxMediation.ShowInterstitial())
		{
			FBShowInterstitialLog();
			
			_adBlocked = true;
		}
	}
	
	public void OnShownInterstial()
	{
		Debug.Log("IS Shown");
		
		_adBlocked = true;
		
		SomeUtils.timer(this, _dataManager.InterstitialInterval, () =>
		{
			_adBlocked = false;
		});
	}
	
	private static class FBLogConst
	{
		public static string Access = "Access";
		public static string IS = "IS";
		public static string GameTry = "GameTry";
		public static string ClearStage = "ClearStage";
	}
	
	/// <summary>
	/// Once the SDK reports itself initialised, later calls only activate the app, so the Access
	/// event is logged from the Init callback alone.
	/// </summary>
	private void _InitFB()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}else{
			FB.Init(()=>{
				FB.ActivateApp();
				FBAccessAppLog();
			});
		}
	}
	
	public void FBAccessAppLog()
	{
		var eventParams = new Dictionary<string, object>();
				
		eventParams["Group"] = _dataManager.UserKey;
		
		FB.LogAppEvent(FBLogConst.Access,parameters: eventParams);
	}
	
	public void FBShowInterstitialLog()
	{
		var eventParams = new Dictionary<string, object>();
				
		eventParams["Group"] = _dataManager.UserKey;
		
		FB.LogAppEvent(FBLogConst.IS,parameters: eventParams);
	}
	
	public void FBGameTryLog()
	{
		var eventParams = new Dictionary<string, object>();
				
		eventParams["Group"] = _dataManager.UserKey;
		
		FB.LogAppEvent(FBLogConst.GameTry,parameters: eventParams);
	}
	
	/// <summary>
	/// Every event carries the user key as Group. Stage clears also add the stage number as a
	/// string, so stage 12 sends "12".
	/// </summary>
	public void FBClearStageLog(int stage)
	{
		var eventParams = new Dictionary<string, object>();
				
		eventParams["Stage"] = stage.ToString();
		eventParams["Group"] = _dataManager.UserKey;
		
		FB.LogAppEvent(FBLogConst.ClearStage,parameters: eventParams);
	}
}
