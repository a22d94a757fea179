/*
 * Wraps a container GameObject whose visibility is tracked in Visible. UpdateVisibility activates
 * or deactivates it only when the state actually changes, then raises ViewChanged with the new
 * state.
 */
using System;
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft {
    public class GameSubwindow {
        public GameObject container;
        public bool Visible;

        protected event EventHandler<BoolEventArguments> ViewChanged;

        public void UpdateVisibility(bool visible) {
            if (Visible != visible)
            {
                Visible = visible;
                container.SetActive(visible);
                ReportViewChanged();
            }
        }

        public virtual void Clear() { }  
        
        public void ReportViewChanged()
        {
            if (ViewChanged != null)
                ViewChanged.Invoke(this, 
                    new BoolEventArguments(Visible));
        }
    }
}
