/*
 * Replays the last shot from a camera placed behind the hole cup. The camera stands 3 units beyond
 * the cup on the line from the front tee through the cup, 1.7 above the field height. It turns
 * toward the ball as the ball steps through the recorded ShotResult positions, one position per
 * fixed update. After a three-second hold it clears NeedReplay, raises ReplayDone and hands over
 * to the next-player state.
 */
using System.Collections;
using UnityEngine;

public class IVGame3DReplayState : IVSceneState
{
    [SerializeField]
    private IVSceneState _nextPlayerState;
    [Space]
    [SerializeField]
    private IVHoleAssetController _holeAssetController;
    [SerializeField]
    private Camera _shotCam;

    public override IEnumerator HandleCoroutine()
    {
        Vector3 newPos = IVGameData.HolecupPosition + (IVGameData.HolecupPosition - _holeAssetController.FrontTee.position).normalized * 3;
        IVUtil.GetFieldHeight(newPos, out float height);
        newPos.y = height + 1.7f;

        _shotCam.transform.position = newPos;
        _shotCam.transform.LookAt(IVGameData.BallStartPosition);

        IVGameEvent.RaiseEvent(IVGameEventEnum.ReplayStart);
        IVGameData.CurrentPlayer.ball.SetActive(true);
        IVGameData.CurrentPlayer.ball.transform.position = IVGameData.BallStartPosition;

        yield return IVYieldInstructionCache.WaitForSeconds(1);

        for (int i = 0; i < IVGameData.ShotResult.BallPostions.Count; i++)
        {
            IVGameData.CurrentPlayer.ball.transform.position = IVGameData.ShotResult.BallPostions[i];

            Vector3 lookDirection = IVGameData.CurrentPlayer.ball.transform.position - _shotCam.transform.position;
            // A blend factor of 0.16 per step makes the camera trail the ball instead of snapping
            // onto it.
            _shotCam.transform.rotation = Quaternion.Lerp(_shotCam.transform.rotation, Quaternion.LookRotation(lookDirection), 0.16f);

            yield return IVYieldInstructionCache.WaitForFixedUpdate;
        }

        yield return IVYieldInstructionCache.WaitForSeconds(3);

        IVGameData.NeedReplay = false;

        IVGameEvent.RaiseEvent(IVGameEventEnum.ReplayDone);

        _stateMachine.TransitionTo(_nextPlayerState);
    }
}
