/*
 * Registers the hole mesh, loads the putting image list, then raises SetHole and moves to
 * _nextPlayerState. The first line of the text asset becomes the shot image and every later line
 * becomes a bound image. On a failed load, the retry callback starts this coroutine again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVPTSetHoleState : IVSceneState
{
    [SerializeField] IVSceneState _nextPlayerState;
    [Space]
    [SerializeField] IVPracticeSceneManager _sceneManager;
    [SerializeField] GameObject _onemesh;

    public override IEnumerator HandleCoroutine()
    {
        IVFieldChecker.SetHoleOneMesh(_onemesh);

        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>("Putting_ImageList", true,
            (result) =>
            {
                // Line endings are normalized first, and empty entries are kept, so "a\r\nb\r\n"
                // gives the shot image "a" and the bound images "b" and "". Entries are appended
                // without clearing either list.
                var lines = result.text.Replace("\r\n", "\n").Split("\n", System.StringSplitOptions.None);
                _sceneManager.ShotImageList.Add(lines[0]);
                for (int i = 1; i < lines.Length; i++)
                {
                    _sceneManager.BoundImageList.Add(lines[i]);
                }
            },
            new IVRetryCallback(() => { StartCoroutine(HandleCoroutine()); }, IVRetryCallback.QuitType.GoToMain))
            );
        // Waits until at least one shot image is in the list before announcing the hole.
        yield return new WaitUntil(()=> _sceneManager.ShotImageList.Count > 0);

        IVGameEvent.RaiseEvent(IVGameEventEnum.SetHole);

        _stateMachine.TransitionTo(_nextPlayerState);
    }
}
