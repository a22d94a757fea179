/*
 * Runs a queued action once on Unity's Update, clearing the field before invoking so the action
 * may queue another.
 */
using System;
using UnityEngine;

public class ThreadProfiler : MonoBehaviour {    
    public Action action;
    public string debugName;

    void Update() {
        if (action != null) {            
            name = debugName;
            Action act = action;
            action = null;
            act();
        }
    }    
}
