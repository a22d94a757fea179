/*
 * Shows a frame-rate readout in the top-right corner, refreshed every updateInterval seconds. It
 * waits for the logic-loaded phase, then builds the text object under its own overlay canvas and
 * subscribes its Update to the shared UnityEvent service's per-frame callback.
 */
using TelnoFen.MagicCraft;
using System;
using UnityEngine;

namespace TelnoFen.Infrastructure {
    public class FramerateView : Singleton {
        public float updateInterval = 0.5F;

        private UnityEvent unityEvent_;

        private UnityEngine.UI.Text text_;
        private float accum;
        private int frames;
        private float timeleft;

        public override void OnLogicLoaded() {
            SingletonManager.Get(out unityEvent_);
            unityEvent_.Subscribe(UnityEventType.Update, Update);

            // A UI Text is drawn only under a Canvas.
            GameObject canvasGo = new GameObject("FramerateCanvas");
            canvasGo.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            GameObject go = new GameObject("FramerateView");
            go.transform.SetParent(canvasGo.transform, false);
            text_ = go.AddComponent<UnityEngine.UI.Text>();
            text_.alignment = TextAnchor.UpperRight;
            text_.fontSize = 28;
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetAsLastSibling();
            rt.anchorMin = Vector2.one;
            rt.anchorMax = Vector2.one;
            rt.pivot = Vector2.one;
            // Anchors and pivot sit at the top-right corner, so the 160 by 40 box is placed 40
            // units in from that corner on each axis.
            rt.anchoredPosition = new Vector2(-40F, -40F);
            rt.sizeDelta = new Vector2(160F, 40F);

            UnityEngine.UI.Outline outline = go.AddComponent<UnityEngine.UI.Outline>();
            outline.effectColor = Color.black;
            outline.effectDistance = Vector2.one;

            timeleft = updateInterval;
        }

        void Update()
        {
            timeleft -= Time.deltaTime;
            // Each frame adds its instantaneous rate: at a steady 60 FPS with timeScale 1 each
            // frame adds 60, so after 30 frames in 0.5 s accum is 1800 and the average shown is
            // 60.
            accum += Time.timeScale/Time.deltaTime;
            ++frames;

            if (timeleft <= 0.0)
            {
                float fps = accum/frames;
                text_.text = System.String.Format("{0:F2} FPS", fps);

                // Below 10 is red, 10 up to 30 is yellow, and 30 or more is green.
                if (fps < 10.0f)
                    text_.color = Color.red;
                else
                if (fps < 30.0f)
                    text_.color = Color.yellow;
                else
                    text_.color = Color.green;

                timeleft = updateInterval;
                accum = 0.0F;
                frames = 0;
            }
        }
    }
}
