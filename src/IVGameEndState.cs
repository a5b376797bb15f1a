/*
 * Raises GameEnd once on entry and makes no further transition.
 */
using System.Collections;
using UnityEngine;

public class IVGameEndState : IVSceneState
{
    public override IEnumerator HandleCoroutine()
    {
        IVGameEvent.RaiseEvent(IVGameEventEnum.GameEnd);
        yield return null;
    }
}
