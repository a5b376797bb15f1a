using UnityEngine;

/// <summary>
/// Carves the cup into the green material of a single-green course whenever the cup is placed.
/// </summary>
public class IV3DHoleCarver : MonoBehaviour
{
    [SerializeField] private IVHolecupController _holecupController;

    private Material _greenMaterial;

    #region MonoBehaviour
    private void Awake()
    {
        IVGameEvent.AddListener(IVGameEventEnum.SetHole, Carve);
        // The near-pin cup moves with each shot, which announces itself with InitializedScene.
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, Carve);
    }

    private void OnDestroy()
    {
        IVGameEvent.RemoveListener(IVGameEventEnum.SetHole, Carve);
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, Carve);
    }
    #endregion

    #region Public Methods
    public void SetGreenMaterial(Material greenMaterial)
    {
        _greenMaterial = greenMaterial;
    }
    #endregion

    #region Private Methods
    private void Carve()
    {
        if (_greenMaterial != null)
        {
            IVHoleAsset3DController.CarveHoleInGreen(_greenMaterial, _holecupController.GetHoleCup());
        }
    }
    #endregion
}
