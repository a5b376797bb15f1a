/*
 * Advances the 2D game to the next hole, or to the game-end state when HoleNum is already 17.
 * Otherwise it bumps HoleNum and starts HTTP cache maintenance with a 14-day age and a 500 MiB
 * size limit. It then waits in turn for the hole JSON, the hole's addressable assets, the DGC
 * cubemap and finally the base class's setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.Caching;
using Anaglyph.iVolf;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 414
#pragma warning disable 649

public class IVGame2DSetupNextHoleState : IVGameSetupNextHoleState
{
    [Space]
    [SerializeField] private IVPlayerController _playerController;
    [SerializeField] private IVHoleAssetController _holeAssetController;
    [SerializeField] private IVCubemapController _cubemapController;
    
    public override IEnumerator HandleCoroutine()
    {
        if (IVGolfCourseManager.Instance.HoleNum == 17)
        {
            _stateMachine.TransitionTo(_gameEndState);
            yield break;
        }

        IVGolfCourseManager.Instance.HoleNum++;

        HTTPCacheService.BeginMaintainence(new HTTPCacheMaintananceParams(System.TimeSpan.FromDays(14), 500 * 1024 * 1024));

        yield return StartCoroutine(IVSingleton<IVSpotFinder>.Instance.GetHoleJson(IVGolfCourseManager.Instance.CourseNum));
        yield return StartCoroutine(IVAddressableManager.Instance.LoadHoleAssets(_holeAssetController.HoleAssetParent,()=>
        {
            _holeAssetController.SetAssets();
            _playerController.OnSetHole();
        }));
        yield return StartCoroutine(ReadyDGC());
        yield return StartCoroutine(base.HandleCoroutine());
    }

    private IEnumerator ReadyDGC()
    {
        // The DGC spot lies 3 units beyond the hole cup along the tee-to-cup direction; with the
        // tee at (0,0,0) and the cup at (10,0,0) it is (13,0,0).
        Vector3 moveDir = (IVGameData.HolecupPosition - _holeAssetController.FrontTee.position).normalized;
        Vector3 dgcPosition = IVGameData.HolecupPosition + (moveDir * 3);

        Vector3 imageCenterPos = Vector3.zero;
        string use360ImageOrBasePath = IVSingleton<IVSpotFinder>.Instance.FindSpot(dgcPosition, true, IVGolfCourseManager.Instance.CourseNum, ref imageCenterPos, false);
        // A found spot recentres the cubemap on its image; otherwise the computed point is kept.
        if(!string.IsNullOrEmpty(use360ImageOrBasePath))
            dgcPosition = imageCenterPos;

        yield return StartCoroutine(_cubemapController.SetupDGCCubemap(use360ImageOrBasePath, dgcPosition, false));
    }
}
