/*
 * Forwards Unity's update, fixed update, late update and quit callbacks through NullEvent, and its
 * focus and pause callbacks with their flag through BoolEvent, to whichever handlers are assigned.
 */
using TelnoFen.Utils;
using System;
using UnityEngine;

namespace TelnoFen.Infrastructure
{
    /// <summary>
    /// Makes these callbacks also run in the editor outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class UnityEventComponent : MonoBehaviour
    {
        public Action<UnityEventType> NullEvent;

        public Action<UnityEventType, bool> BoolEvent;

        private void Update() {
            if(NullEvent != null) {
                NullEvent(UnityEventType.Update);
            }
        }

        private void FixedUpdate()
        {
            if (NullEvent != null)
            {
                NullEvent(UnityEventType.FixedUpdate);
            }
        }

        private void LateUpdate()
        {
            if (NullEvent != null)
            {
                NullEvent(UnityEventType.LateUpdate);
            }
        }

        private void OnApplicationQuit()
        {
            if (NullEvent != null)
            {
                NullEvent(UnityEventType.ApplicationQuit);
            }
        }

        private void OnApplicationFocus(bool focus)
        {
            // Unlike NullEvent, BoolEvent is called without a null check, so it must be assigned
            // before any focus or pause callback arrives.
            BoolEvent(UnityEventType.ApplicationFocus, focus);
        }

        private void OnApplicationPause(bool pause)
        {
            BoolEvent(UnityEventType.ApplicationPause, pause);
        }
    }
}
