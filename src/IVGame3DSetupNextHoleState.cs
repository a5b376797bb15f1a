/*
 * Extends hole setup for 3D play. When HoleNum is 17 it goes to the game-end state. Otherwise it
 * advances HoleNum, loads that hole's 3D assets into the controller and applies them. It then lets
 * the player controller reset for the hole and runs the base setup, which sets the wind and raises
 * SetHole.
 */
using System.Collections;
using UnityEngine;

public class IVGame3DSetupNextHoleState : IVGameSetupNextHoleState
{
    [Space]
    [SerializeField]
    private IVPlayerController _playerController;
    [SerializeField]
    private IVHoleAsset3DController _holeAsset3DController;

    public override IEnumerator HandleCoroutine()
    {
        if (IVGolfCourseManager.Instance.HoleNum == 17)
        {
            _stateMachine.TransitionTo(_gameEndState);
        }
        else
        {
            IVGolfCourseManager.Instance.HoleNum++;

            yield return StartCoroutine(IVAddressableManager.Instance.LoadHoleAssets3D(_holeAsset3DController.HoleAssetParent, go =>
            {
                if (go != null)
                {
                    _holeAsset3DController.SetAsset3D(go);
                }
            }));

            yield return null;

            _holeAsset3DController.SetAssets();

            _playerController.OnSetHole();
            yield return StartCoroutine(base.HandleCoroutine());
        }
    }
}
