// Stand-in for the ad mediation SDK: prints the banner and interstitial calls; a shown interstitial
// is reported back through ThirdPartyManager.OnShownInterstial, as the SDK's displayed callback.
using UnityEngine;
using Zenject;

public class MaxMediation : MonoBehaviour
{
    [Inject]
    private ThirdPartyManager _thirdPartyManager;

    public bool IsBannerHidden { get; private set; }

    public void HideBanner()
    {
        IsBannerHidden = true;
        Debug.Log("Ad: banner hidden");
    }

    public bool ShowInterstitial()
    {
        Debug.Log("Ad: interstitial shown");
        _thirdPartyManager.OnShownInterstial();
        return true;
    }
}
