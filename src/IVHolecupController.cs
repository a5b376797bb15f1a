/*
 * Places the holecup at the chosen position, fits its meshes to the ground and turns ball contacts
 * with its triggers into hole-in and concede events. On InitializedScene the cup is moved, and the
 * hole box and cup rim vertices are snapped by raycasts onto the Onemesh and Green layers, each
 * time starting from untouched mesh copies. A slow ball entering the holecup trigger gets the
 * Ignore Onemesh layer and an enabled hole box collider; leaving reverses this. SetPlayer must run
 * before any trigger fires, since every handler compares against its ball.
 */
using UnityEngine;

public class IVHolecupController : MonoBehaviour
{
    [SerializeField] private GameObject _holecup;
    [SerializeField] private GameObject _holeBox;
    [SerializeField] private GameObject _holecupCup;

    [Space]
    [SerializeField] private Collider _holeBoxCollider;
    [SerializeField] private Collider _onemeshCollider;
    [SerializeField] private SphereCollider _concedeCollider;

    [Space]
    [Header("Flag Shadow")]
    [SerializeField] private GameObject _flagProjector;
    [SerializeField] private GameObject _directionalLight;

    [Space]
    [SerializeField] private IVHolecup _holecupTrrigger;
    [SerializeField] private IVHolecup _holeInTrrigegr;
    [SerializeField] private IVHolecup _concedeInTrrigegr;

    private Rigidbody _ball;
    private Mesh _holeBoxMesh;
    private Mesh _holecupCupMesh;
    private Mesh _originHoleBoxMesh;
    private Mesh _originHolecupCupMesh;

    #region MonoBehaviour
    private void Awake()
    {
        // MeshFilter.mesh returns an instance owned by this object, and the Instantiate copies
        // keep the undeformed shapes, so repeated placements start from the original vertices; all
        // four meshes are destroyed in OnDestroy.
        _holeBoxMesh = _holeBox.GetComponent<MeshFilter>().mesh;
        _holecupCupMesh = _holecupCup.GetComponent<MeshFilter>().mesh;
        _originHoleBoxMesh = Instantiate(_holeBoxMesh);
        _originHolecupCupMesh = Instantiate(_holecupCupMesh);

        _holecupTrrigger.triggerEnter.AddListener(HolecupEnter);
        _holecupTrrigger.triggerExit.AddListener(HolecupExit);
        _holeInTrrigegr.triggerEnter.AddListener(HoleInTrigger);
        _concedeInTrrigegr.triggerEnter.AddListener(ConcedeInTrigger);

        IVGameEvent.AddListener(IVGameEventEnum.SetHole, OnSetHole);
        IVGameEvent.AddListener(IVGameEventEnum.SetPlayer, OnSetPlayer);
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, SetHolecupPosition);
        IVGameEvent.AddListener(IVGameEventEnum.BallStop, OnBallStop);
    }

    private void OnDestroy()
    {
        _holecupTrrigger.triggerEnter.RemoveListener(HolecupEnter);
        _holecupTrrigger.triggerExit.RemoveListener(HolecupExit);
        _holeInTrrigegr.triggerEnter.RemoveListener(HoleInTrigger);
        _concedeInTrrigegr.triggerEnter.RemoveListener(ConcedeInTrigger);
        Destroy(_originHoleBoxMesh);
        Destroy(_originHolecupCupMesh);
        Destroy(_holeBoxMesh);
        Destroy(_holecupCupMesh);
        IVGameEvent.RemoveListener(IVGameEventEnum.SetHole, OnSetHole);
        IVGameEvent.RemoveListener(IVGameEventEnum.SetPlayer, OnSetPlayer);
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, SetHolecupPosition);
        IVGameEvent.RemoveListener(IVGameEventEnum.BallStop, OnBallStop);
    }
    #endregion

    #region Private Methods
    private void OnSetHole()
    {
        if (IVSceneController.IsAnyGameScene)
        {
            // Looks up the first hole asset controller in the scene, which may be the 3D subclass,
            // and takes its onemesh's MeshCollider.
            _onemeshCollider = FindObjectOfType<IVHoleAssetController>()?.Onemesh.GetComponent<MeshCollider>();
        }
        SetFlagProjector();
    }

    private void OnSetPlayer()
    {
        _ball = IVGameData.CurrentPlayer.ball.GetComponent<Rigidbody>();
        // Each new player starts with concede detection off and no pending replay; BallStop turns
        // concede back on.
        _concedeCollider.enabled = false;
        IVGameData.NeedReplay = false;
    }
    #endregion
    
    #region Public Methods
    public GameObject GetHoleCup()
    {
        return _holecupCup;
    }

    public void SetOnemesh(GameObject onemesh)
    {
        _onemeshCollider = onemesh.GetComponent<Collider>();
    }

    public Collider GetOnemesh()
    {
        return _onemeshCollider;
    }

    public void SetHolecupPosition()
    {
        _holecup.transform.position = IVGameData.HolecupPosition;
        Debug.Log($"SetHolecupPosition HolecupPosition({IVGameData.HolecupPosition})");
        AssignMat(0);
        // The box is snapped exactly onto the ground, while the rim sits 0.00125 below it.
        AdjustHolecupCup(-0.00125f);
    }

    private void SetFlagProjector()
    {
        if (_flagProjector != null && _directionalLight != null)
        {
            var dirAngle = _directionalLight.gameObject.transform.rotation.eulerAngles;
            // Keeps the light's yaw and roll but fixes the pitch at 30 degrees before rotating
            // from identity in world space.
            dirAngle.x = 30;
            _flagProjector.transform.rotation = Quaternion.identity;
            _flagProjector.transform.Rotate(dirAngle, Space.World);
            // Puts the shadow projector 0.1 up and 4 units back along its own facing direction.
            _flagProjector.transform.localPosition = (Vector3.up * 0.1f) + (_flagProjector.transform.forward * -4.0f);
        }
        else
        {
            Debug.LogError("Missing Reference Error: missing reference for Flag shadow projector or Directional light");
        }
    }

    private void AssignMat(float zOffset)
    {
        var origVertices = _originHoleBoxMesh.vertices;
        var vertexUVS = _originHoleBoxMesh.uv;
        // Mesh.vertices returns a copy, so editing this array leaves the original mesh intact.
        var vertices = origVertices;
        var vertCount = 0;
        
        var bounds = _originHoleBoxMesh.bounds;
        while (vertCount < origVertices.Length)
        {
            // Only vertices on or beyond the box's local z center are moved; the others keep their
            // original positions.
            if (bounds.center.z > origVertices[vertCount].z)
            {
                vertCount++;
                continue;
            }
            Vector3 raycastStart = _holeBox.transform.TransformPoint(origVertices[vertCount]);
            raycastStart.y += IVGlobalConstants.RayHeight;

            // Casts down from RayHeight above the vertex; if nothing is below, an upward cast
            // handles a vertex already under the surface. A vertex that misses both casts stays
            // where it was.
            if (Physics.Raycast(new Ray(raycastStart, Vector3.down), out var hit, Mathf.Infinity, IVUtil.FilterLayer("Onemesh", "Green")))
            {
                Vector3 newPos = hit.point;
                newPos.y += zOffset;
                newPos = _holeBox.transform.InverseTransformPoint(newPos);
                vertices[vertCount] = newPos;
            }
            else if (Physics.Raycast(new Ray(raycastStart, Vector3.up), out hit, Mathf.Infinity, IVUtil.FilterLayer("Onemesh", "Green")))
            {
                Vector3 newPos = hit.point;
                newPos.y += zOffset;
                newPos = _holeBox.transform.InverseTransformPoint(newPos);
                vertices[vertCount] = newPos;
            }
            vertCount++;
            
        }

        // Reassigning the collider's sharedMesh makes physics use the deformed shape, and
        // UploadMeshData(false) keeps the mesh readable for the next pass.
        _holeBoxMesh.uv = vertexUVS;
        _holeBoxMesh.vertices = vertices;
        _holeBox.GetComponent<MeshCollider>().sharedMesh = _holeBoxMesh;
        _holeBoxMesh.UploadMeshData(false);
    }

    private void AdjustHolecupCup(float zOffset)
    {
        var origVertices = _originHolecupCupMesh.vertices;
        Vector2[] vertexUVS = null;
        Vector3[] vertices = null;
        int vertCount = 0;
        vertexUVS = _originHolecupCupMesh.uv;
        vertices = origVertices;

        var bounds = _originHolecupCupMesh.bounds;
        // The test point sits 80% of the way from the center to the top corner, so only vertices
        // in the top tenth of the cup's height, its rim, are snapped.
        var testPoint = bounds.center + (bounds.extents * 0.8f);

        while (vertCount < origVertices.Length)
        {
            if (testPoint.y > origVertices[vertCount].y)
            {
                vertCount++;
                continue;
            }
            Vector3 raycastStart = _holecupCup.transform.TransformPoint(origVertices[vertCount]);
            raycastStart.y += IVGlobalConstants.RayHeight;

            // Only a downward cast is tried here; a rim vertex with nothing below it stays put.
            if (Physics.Raycast(new Ray(raycastStart, Vector3.down), out var hit, Mathf.Infinity, IVUtil.FilterLayer("Onemesh", "Green")))
            {
                Vector3 newPos = hit.point;
                newPos.y += zOffset;
                newPos = _holecupCup.transform.InverseTransformPoint(newPos);
                vertices[vertCount] = newPos;
            }
            vertCount++;
        }

        _holecupCupMesh.uv = vertexUVS;
        _holecupCupMesh.vertices = vertices;
        _holecupCup.GetComponent<MeshCollider>().sharedMesh = _holecupCupMesh;
        _holecupCupMesh.UploadMeshData(false);
    }

    private void OutOnemeshBall(Collider other)
    {
        if (other.tag == "Ball")
        {
            // Moves the ball from its Ball layer onto Ignore Onemesh; InOnemeshBall restores it.
            other.gameObject.layer = IVUtil.FindLayerIndex("Ignore Onemesh");
        }
    }

    private void InOnemeshBall(Collider other)
    {
        if (other.tag == "Ball")
        {
            other.gameObject.layer = IVUtil.FindLayerIndex("Ball");
        }
    }

    public void HolecupEnter(Collider other)
    {
        if (other.gameObject != _ball.gameObject)
        {
            return;
        }

        // Only a ball slower than 1.8 units per second is switched over; a faster ball keeps its
        // layer, and the box collider is left unchanged.
        if (_ball.velocity.magnitude < 1.8f)
        {
            OutOnemeshBall(other);
            _holeBoxCollider.enabled = true;
        }
    }

    public void HolecupExit(Collider other)
    {    
        if (other.gameObject != _ball.gameObject)
        {
            return;
        }

        InOnemeshBall(other);
        _holeBoxCollider.enabled = false;
    }

    public void HoleInTrigger(Collider other)
    {
        if (other.gameObject != _ball.gameObject)
        {
            return;
        }
        
        Debug.Log("HoleInTrigger!!");
        _concedeCollider.enabled = false;
        IVSoundManager.PlayHoleIn();
        
        // During a replay the hole-in is not reported, and the ball layer and box collider are
        // restored as they are on exit.
        if (!IVGameData.NeedReplay)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.HoleIn);
        }
        else
        {
            InOnemeshBall(other);
            _holeBoxCollider.enabled = false;
        }
    }

    public void ConcedeInTrigger(Collider other)
    {
        if (other.gameObject != _ball.gameObject)
        {
            return;
        }
        if (IVGameData.NeedReplay)
        {
            return;
        }
        if (IVGameData.CurrentPlayer.holeEnd)
        {
            return;
        }
        // Both values are truncated to three decimals. Example: a radius of 1.5 gives 1.5 - 0.1 =
        // 1.4, so a ball 1.2 away raises Concede and one 1.45 away does not.
        var distance = System.Math.Truncate((IVGameData.HolecupPosition - IVGameData.CurrentPlayer.ball.transform.position).magnitude * 1000d) / 1000;
        var colliderRad = System.Math.Truncate(_concedeCollider.radius * 1000) / 1000;
        colliderRad -= 0.1f;
        if (distance > colliderRad)
            return;

        IVGameEvent.RaiseEvent(IVGameEventEnum.Concede);
    }

    private void OnBallStop()
    {
        // Resets the colliders after every stop, so the next shot starts on the normal ground with
        // concede detection on.
        _onemeshCollider.enabled = true;
        _holeBoxCollider.enabled = false;
        _concedeCollider.enabled = true;
    }
    #endregion
}
