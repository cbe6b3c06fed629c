/*
 * Base for gesture detectors: declares the two callback shapes, requires a way to drop all
 * listeners, and checks whether a delegate is already in a chain, which subclasses use to keep
 * each subscription unique.
 */
using System;

public abstract class Gesture {
    public delegate void SwipeDelegate(Swipe.Direction swipeDirection);

    public delegate void TapDelegate();

    public abstract void RemoveAllListeners();

    protected static bool HasEventListener(SwipeDelegate _event, SwipeDelegate listener) {
        if(_event == null) {
            return false;
        }

        Delegate[] listeners = _event.GetInvocationList();
        foreach(Delegate d in listeners) {
            // Delegate equality compares target and method, so the same method on the same object
            // matches.
            if(d.Equals(listener)) {
                return true;
            }
        }
        return false;
    }

    protected static bool HasEventListener(TapDelegate _event, TapDelegate listener) {
        if(_event == null) {
            return false;
        }

        Delegate[] listeners = _event.GetInvocationList();
        foreach(Delegate d in listeners) {
            if(d.Equals(listener)) {
                return true;
            }
        }
        return false;
    }
}
