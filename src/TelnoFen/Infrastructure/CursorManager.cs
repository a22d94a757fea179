using TelnoFen.Utils;
using System;
using UnityEngine;

namespace TelnoFen.Infrastructure {
    public class CursorManager : Singleton {
        public event EventHandler<BoolEventArguments> VisibleChanged;

        public bool Visible {
            get; 
            private set;
        }

        private VoteCounter voteCounter;

        public override void Init() {
            voteCounter = new VoteCounter();
            voteCounter.mainAnchor = true;

            if(!CompileConstants.MOBILE) {
                Toggle(true);
                UnityEvent unityEvent;
				SingletonManager.Get(out unityEvent);
				unityEvent.Subscribe(UnityEventType.ApplicationFocus, HandleApplicationFocus);
                unityEvent.Subscribe(UnityEventType.ApplicationQuit, HandleApplicationQuit);
            }
        }

	    private void HandleApplicationQuit() {
	        Toggle(false);
	    }

		private void HandleApplicationFocus() {
			Toggle(Visible);
		}

		public void SetVisiblePlease(object applicant, bool visible) {
			Toggle(voteCounter.SetEnable(applicant, visible));
		}

		private void Toggle(bool visible) {
        #if !UNITY_ANDROID
        if(!CompileConstants.MOBILE) {
            Visible = visible;

            if(visible) {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            } else {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }

            if(VisibleChanged != null) {
                VisibleChanged(this, new BoolEventArguments(Visible));
            }
        }
        #endif
        }
    }

    public class InputEventArgs : EventArgs {
        /// <summary> Raycast result through player point on the screen. </summary>
        public RaycastHit hit;
        /// <summary> Mouse scroll wheel delta, works only on PC. </summary>
        public float scrollDelta;
        /// <summary> Current screen coordinates of the mouse for PC and first finger of touch for mobile. </summary>
        public Vector2 pointerPosition;
        /// <summary> If called with alpha complementarity, this filed will be set to number of alpha pressed. </summary>
        public int? alpha;
        /// <summary> Become true if some of the systems handled the input event. </summary>
        public bool used;
        /// <summary> If input is keyboard may contains current key code of pressed key. </summary>
        public KeyCode keyCode;
    }
}
