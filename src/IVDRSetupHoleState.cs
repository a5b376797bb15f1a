/*
 * Prepares the driving range hole. It registers the field mesh, seeds the shot image list and
 * loads the bound image list from an addressable text asset. On high graphics quality it also adds
 * a boat model under the map, and then it moves to the next-player state. Each load runs as a
 * nested coroutine with its own retry callback, and the boat's addressable key is released when
 * the component is destroyed.
 */
using System.Collections;
using UnityEngine;

public class IVDRSetupHoleState : IVSceneState
{
    [SerializeField] private IVSceneState _nextPlayerState;
    [SerializeField, Space] private IVPracticeSceneManager _sceneManager;
    [SerializeField] private GameObject _onemesh;
    [SerializeField] private GameObject _map;

    private const string BOAT_ASSET_KEY = "drivingranges_boat";

    public override IEnumerator HandleCoroutine()
    {
        IVFieldChecker.SetHoleOneMesh(_onemesh);
        _sceneManager.ShotImageList.Add("Assets/AssetData/maps/dr/dr_4608_3072_0_436.6171_11.0335_347_m");
        
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<TextAsset>(
            "DrivingRange_ImageList", true,
            (TextAsset result) =>
            {
                // CRLF is normalized to LF before splitting so that Windows line endings leave no
                // trailing carriage return on each path.
                string[] imagePaths = result.text.Replace("\r\n","\n").Split("\n");
                for (int i = 0; i < imagePaths.Length; i++)
                {
                    if (imagePaths.Length > 1)
                    {
                        _sceneManager.BoundImageList.Add(imagePaths[i]);
                    }
                }
            }, new IVRetryCallback(
            () =>
            {
                // A retry restarts the whole setup coroutine from its first step.
                StartCoroutine(HandleCoroutine());
            }, IVRetryCallback.QuitType.GoToMain)));

        // Holds the transition until at least one bound image path has been stored.
        yield return new WaitUntil(() => _sceneManager.BoundImageList.Count > 0);

        if (IVGameSettingManager.GraphicQuality == IVGameSettingManager.ModelQuality.High)
        {
            yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<GameObject>(BOAT_ASSET_KEY, false,
                (GameObject boatPrefab) =>
                {
                    GameObject boat = Instantiate(boatPrefab);
                    boat.name = boatPrefab.name;
                    boat.transform.Reset();
                    // SetParent with one argument keeps the boat's world position and places it
                    // under the map in the hierarchy.
                    boat.transform.SetParent(_map.transform);
                }, new IVRetryCallback(() =>
                {
                    // If the boat load fails, the retry reloads the driving range scene instead of
                    // rerunning this state.
                    IVSceneController.ChangeSceneTo(IVSceneEnum.DRIVINGRANGES_SCENE);
                }, IVRetryCallback.QuitType.GoToMain)));
        }

        _stateMachine.TransitionTo(_nextPlayerState);
    }

    protected virtual void OnDestroy()
    {
        IVAddressableManager.Instance?.ReleaseAsset(BOAT_ASSET_KEY);
    }
}
