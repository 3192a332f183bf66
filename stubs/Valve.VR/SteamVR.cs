// Stand-in for SteamVR (a device; no headset here): OpenVR.System is null, and actions read state that the host may set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources
    {
        Any,
        LeftHand,
        RightHand,
    }

    public class CVRSystem
    {
    }

    public static class OpenVR
    {
        // No headset is connected here.
        public static CVRSystem System { get { return null; } }
    }

    [Serializable]
    public class SteamVR_Action_Boolean
    {
        readonly Dictionary<SteamVR_Input_Sources, bool> states = new Dictionary<SteamVR_Input_Sources, bool>();
        readonly Dictionary<SteamVR_Input_Sources, int> changedFrames = new Dictionary<SteamVR_Input_Sources, int>();

        // Any: true when the action is held on any source.
        public bool GetState(SteamVR_Input_Sources inputSource)
        {
            if (inputSource == SteamVR_Input_Sources.Any) return states.ContainsValue(true);
            bool state;
            return states.TryGetValue(inputSource, out state) && state;
        }

        // Down and up: true in the frame that sees the change only.
        public bool GetStateDown(SteamVR_Input_Sources inputSource)
        {
            return GetState(inputSource) && ChangedThisFrame(inputSource);
        }

        public bool GetStateUp(SteamVR_Input_Sources inputSource)
        {
            return !GetState(inputSource) && ChangedThisFrame(inputSource);
        }

        bool ChangedThisFrame(SteamVR_Input_Sources inputSource)
        {
            if (inputSource == SteamVR_Input_Sources.Any) return changedFrames.ContainsValue(Time.frameCount);
            int frame;
            return changedFrames.TryGetValue(inputSource, out frame) && frame == Time.frameCount;
        }

        // The stand-in's own: the host holds or releases the action on a source between frames; the next frame sees it.
        public void SetState(SteamVR_Input_Sources inputSource, bool state)
        {
            if (GetState(inputSource) != state) changedFrames[inputSource] = Time.frameCount + 1;
            states[inputSource] = state;
        }
    }

    [Serializable]
    public class SteamVR_Action_Vector2
    {
        Vector2 value;

        public Vector2 axis { get { return value; } }

        // The stand-in's own: the host moves the stick / track pad.
        public void SetAxis(Vector2 axis)
        {
            value = axis;
        }
    }
}
