/*
 * Picks the next player and routes the flow from there. A player who has finished the hole causes
 * a credit charge and a move to the next-hole state. Otherwise the club is chosen from the
 * remaining distance, the hole cup and target positions are set, and the scene-initialize state
 * runs. Credit spending calls the web API and waits until the local balance drops.
 */
using System.Collections;
using UnityEngine;

public class IVGameSetupNextPlayerState : IVSceneState
{
    [SerializeField]
    private IVSceneState _nextHoleState;
    [SerializeField]
    private IVSceneState _intiailizedSceneState;
    [Space]
    [SerializeField]
    private IVPlayerController _playerController;
    [SerializeField]
    private IVHoleAssetController _holeAssetController;

    public override IEnumerator HandleCoroutine()
    {
        IVGameData.CurrentPlayer = _playerController.GetNextPlayer();

        // ChangeHole is not raised when HoleNum is 17, where the next-hole state ends the game
        // instead.
        if (IVGameData.CurrentPlayer.holeEnd)
        {
            yield return StartCoroutine(SpendCredit());

            if(IVGolfCourseManager.Instance.HoleNum != 17)
            {
                IVGameEvent.RaiseEvent(IVGameEventEnum.ChangeHole);
            }
            
            _stateMachine.TransitionTo(_nextHoleState);
        }
        else
        {
            IVGameData.CurrentPlayer.SetClubAuto(IVGameData.CurrentPlayer.remainDistance);

            IVGameData.HolecupPosition = IVGameData.CurrentPlayer.newHolePos;
            
            SetupTargetPosition();

            IVGameEvent.RaiseEvent(IVGameEventEnum.SetPlayer);

            _stateMachine.TransitionTo(_intiailizedSceneState);
        }
    }

    protected void SetupTargetPosition()
    {
        try
        {
            // The target is the cup when putting or when the remaining distance is within 10 of
            // the club's distance. For example, 160 remaining with a 150 club gives 160 <= 160, so
            // the player aims at the cup.
            if (IVGameData.CurrentPlayer.remainDistance <= IVGameData.CurrentPlayer.currentClub.targetDistance + 10 || IVGameData.CurrentPlayer.isPutt)
            {
                IVGameData.CurrentPlayer.targetPos = IVGameData.HolecupPosition;
            }
            else
            {
                // Unity's Vector3 == is approximate, so a near-zero value also counts as unset.
                if(IVGameData.CurrentPlayer.nextImageCenterPos == Vector3.zero)
                {
                    IVGameData.CurrentPlayer.nextImageCenterPos = IVGameData.CurrentPlayer.stopBallPos;
                }
                // The search runs on the XZ plane along the map center points, so targetPos gets y
                // = 0.
                Vector2 targetPoint = IVUtil.FindTargetPoint(IVUtil.ConvertVectorXZ(IVGameData.CurrentPlayer.stopBallPos), IVGameData.CurrentPlayer.currentClub.targetDistance, _holeAssetController.MapcenterPoints);
                IVGameData.CurrentPlayer.targetPos = new Vector3(targetPoint.x, 0, targetPoint.y);
                Debug.Log($"TargetPosition({IVGameData.CurrentPlayer.targetPos})");
            }
        }   
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected IEnumerator SpendCredit()
    {
        int numOfPlayer = (int)IVGameSettingManager.GM_NumOfPlayer;

        int prevCredit = IVUserManager.Instance.CreditBalance;
        // The charge equals the player count, so 4 players cost 4 credits.
        int amount = numOfPlayer;

        // On success the local balance drops and the change is logged with hole HoleNum + 1. On
        // failure the error manager offers a retry, which starts a fresh SpendCredit, or a return
        // to the main screen.
        VELSALIO.Web.Api.UseCredit("PlayGame", "User", numOfPlayer.ToString(), IVUserManager.Instance.UUID, SQGConnector.CONNECTED_DEVICE_SERIALNUMBER, result =>
        {
            if (result.IsSuccess)
            {
                IVUserManager.Instance.CreditBalance -= amount;
                IVUserActivityManager.Instance.LogCreditChanged(prevCredit, IVUserManager.Instance.CreditBalance,
                    $"Game - {IVGolfCourseManager.Instance.CurrentGCInfo.GolfCourseName}/h{IVGolfCourseManager.Instance.HoleNum + 1}/{numOfPlayer}players");
            }
            else
            {
                IVErrorManager.Instance.RaiseError(new IVException(result.errorType, IVErrorWork.SpendCredit, result.request.Exception),
                    new IVRetryCallback(() =>
                    {
                        StartCoroutine(SpendCredit());
                    }, IVRetryCallback.QuitType.GoToMain));
            }
        });

        // The wait ends only once the balance falls below its starting value, so the caller waits
        // for a successful charge, including one made by a retry.
        yield return new WaitUntil(() => IVUserManager.Instance.CreditBalance < prevCredit);

    }
}
