// Stand-ins for the device and store plug-ins: NiceVibrations (the vibration device), BitBenderGames' camera drag, Lean's UnbiasedTime, the app-store rating popup, and the EasyTouch namespace.
using System;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { LightImpact, MediumImpact }

    public static class MMVibrationManager
    {
        internal static HapticTypes lastType;
        internal static int count;

        public static void Haptic(HapticTypes type)
        {
            lastType = type;
            count++;
        }
    }
}

namespace BitBenderGames
{
    /// <summary>The camera-drag input; the game only switches it on and off.</summary>
    public class TouchInputController : MonoBehaviour { }

    public class MobileTouchCamera : MonoBehaviour { }
}

namespace Lean.Common
{
    public class UnbiasedTime
    {
        public static UnbiasedTime Instance { get; } = new UnbiasedTime();

        public DateTime Now() { return DateTime.Now; }
    }
}

namespace GameCenterUtility.Internal
{
    public class AppraterController
    {
        public string AppId;
    }
}

namespace HedgehogTeam.EasyTouch
{
    /// <summary>GuideManager names this namespace in a using; nothing of it is called.</summary>
    internal static class Namespace { }
}

/// <summary>The app-store rating popup: here a log line naming the app id.</summary>
public static class AppraterScript
{
    static readonly GameCenterUtility.Internal.AppraterController controller = new GameCenterUtility.Internal.AppraterController();

    public static GameCenterUtility.Internal.AppraterController SharedController() { return controller; }

    public static void ShowRaterPopup() { Debug.Log("Rating popup for app " + controller.AppId); }
}
