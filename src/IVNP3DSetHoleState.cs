/*
 * Loads the near-pin 3D hole prefab through the addressable manager, places it under the map, and
 * passes its named objects to the scene manager, hole cup controller and hole carver. After that
 * it raises SetHole and moves to the next player state. If loading fails, the retry callback runs
 * the whole coroutine again. OnDestroy releases the asset under the same key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IVNP3DSetHoleState : IVSceneState
{
    [SerializeField] private IVSceneState _nextPlayerState;
    [Space]
    [SerializeField] private GameObject _map;
    [SerializeField] private IVNearPin3DSceneManager _sceneManager;
    [SerializeField] private IVHolecupController _holecupController;
    [SerializeField] private IV3DHoleCarver _holeCarver;
    [SerializeField] private Material _onemeshRenderMaterial;

    private const string LOAD_ASSET_KEY = "nearpin3d";

    private GameObject _onemesh;

    public override IEnumerator HandleCoroutine()
    {
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<GameObject>(LOAD_ASSET_KEY, false, (result) =>
        {
            var go = Instantiate(result);
            go.name = result.name;
            go.transform.SetParent(_map.transform);

            // These objects are looked up by exact name across the scene, so the prefab must
            // contain active objects with these names.
            _onemesh = GameObject.Find("Nearpin3D_onemesh");
            IVFieldChecker.SetHoleOneMesh(_onemesh);
            _holecupController.SetOnemesh(_onemesh);
            
            IVHoleAsset3DController.CreateOnemeshRender(_onemesh, _onemeshRenderMaterial).transform.SetParent(_onemesh.transform.parent);

            _sceneManager.StartPosition = GameObject.Find("StartTee").transform.position;
            
            var parentGreen = GameObject.Find("GroundCourse");
            Material greenMaterial = null;
            // GetComponentsInChildren also returns the parent's own Transform, so GroundCourse
            // itself is checked too.
            foreach (var t in parentGreen.GetComponentsInChildren<Transform>())
            {
                var childName = t.gameObject.name.ToLower();
                // Names are lower-cased before matching. The first object named with "green" but
                // not "fringe" gives the shared green material; later matches are ignored.
                if (childName.Contains("green") && !childName.Contains("fringe") && greenMaterial == null)
                {
                    greenMaterial = t.GetComponent<MeshRenderer>().sharedMaterial;
                }

                // Name "green1" fills slot 0, "green2" fills slot 1, and so on. The first matching
                // slot wins.
                for (int i = 0; i < _sceneManager.Greens.Length; i++)
                {
                    if (childName.Contains($"green{i + 1}"))
                    {
                        _sceneManager.Greens[i] = t.gameObject;
                        break;
                    }
                }
            }

            _holeCarver.SetGreenMaterial(greenMaterial);
        }, new IVRetryCallback(() => StartCoroutine(HandleCoroutine()), IVRetryCallback.QuitType.GoToMain)));

        // The load callback sets _onemesh, so the event and the transition wait until the hole is
        // fully wired.
        yield return new WaitUntil(() => _onemesh != null);

        IVGameEvent.RaiseEvent(IVGameEventEnum.SetHole);
        _stateMachine.TransitionTo(_nextPlayerState);
    }

    protected void OnDestroy()
    {
        // The null-conditional covers the case where the addressable manager is already gone
        // during teardown.
        IVAddressableManager.Instance?.ReleaseAsset(LOAD_ASSET_KEY);
    }
}
