// Stand-in for the phone's haptics: each trigger prints which haptic played.
using UnityEngine;

public class VibrationsHandler : MonoBehaviour
{
    public void TriggerLightImpact() => Debug.Log("Haptic: light impact");

    public void TriggerSuccess() => Debug.Log("Haptic: success");

    public void TriggerFailure() => Debug.Log("Haptic: failure");
}
