/*
 * Replays the last shot from the DGC cubemap. The camera is placed at the cube position, and the
 * ball steps through IVGameData.ShotResult.BallPostions one position per fixed update while the
 * camera eases toward it. After a three-second hold, NeedReplay is cleared, ReplayDone is raised
 * and control passes to the next-player state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 414
#pragma warning disable 649

public class IVGame2DReplayState : IVSceneState
{
    [SerializeField] private IVSceneState _nextPlayerState;
    [Space]
    [SerializeField] private IVCubemapController _cubemapController;
    [SerializeField] private Camera _shotCam;

    public override IEnumerator HandleCoroutine()
    {
        _cubemapController.ToggleCubemap(IVCubemapController.Cube.DGCCube);
        _shotCam.transform.position = _cubemapController.DGCCubePosition;
        _shotCam.transform.LookAt(IVGameData.BallStartPosition);

        IVGameEvent.RaiseEvent(IVGameEventEnum.ReplayStart);

        IVGameData.CurrentPlayer.ball.SetActive(true);
        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.BallStartPosition;

        yield return IVYieldInstructionCache.WaitForSeconds(1.0f);

        for (int i = 0; i < IVGameData.ShotResult.BallPostions.Count; i++)
        {
            IVGameData.CurrentPlayer.ball.transform.position = IVGameData.ShotResult.BallPostions[i];
            var dir = IVGameData.CurrentPlayer.ball.transform.position - _shotCam.transform.position;
            // Each step moves the camera rotation 16% of the way toward the ball, so the view
            // trails fast motion instead of snapping.
            _shotCam.transform.rotation = Quaternion.Lerp(_shotCam.transform.rotation, Quaternion.LookRotation(dir), 0.16f);
            yield return IVYieldInstructionCache.WaitForFixedUpdate;
        }

        yield return IVYieldInstructionCache.WaitForSeconds(3.0f);

        // Cleared before leaving so the next ShotDone is not sent back to replay.
        IVGameData.NeedReplay = false;
        IVGameEvent.RaiseEvent(IVGameEventEnum.ReplayDone);

        _stateMachine.TransitionTo(_nextPlayerState);
    }
}
