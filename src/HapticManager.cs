/*
 * Static helpers that trigger a medium haptic for button presses and a light one for pixel taps.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public class HapticManager : MonoBehaviour
{
    public static void ButtonHaptic()
    {
        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
    }

    public static void PixelHaptic()
    {
        MMVibrationManager.Haptic(HapticTypes.LightImpact);
    }
}
