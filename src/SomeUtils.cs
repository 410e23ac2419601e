using System;
using System.Collections;
using UnityEngine;

public static class SomeUtils
{
    /// <summary>
    /// Calls the action once after the given seconds of game time, on the owner's coroutines, so it
    /// is dropped if the owner goes inactive first.
    /// </summary>
    public static Coroutine timer(MonoBehaviour owner, float seconds, Action action)
    {
        return owner.StartCoroutine(_TimerCoroutine(seconds, action));
    }

    private static IEnumerator _TimerCoroutine(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
