using UnityEngine;

/// <summary>
/// Picks the cup spot on the current hole's green.
/// </summary>
public class IVHolecupRandomPlacer : MonoBehaviour
{
    /// <summary>
    /// Share of the green's bounds the cup is drawn in, so it keeps off the green's edge.
    /// </summary>
    [SerializeField] private float _greenAreaRatio = 0.6f;
    [SerializeField] private int _maxTries = 30;

    #region Public Methods
    /// <summary>
    /// A random spot on the green of the ground IVFieldChecker holds, on the ground; the green's
    /// centre when no draw lands on the green, and the hole info's cup when there is no green.
    /// </summary>
    public Vector3 GetRandomHolecupPosition()
    {
        if (!IVFieldChecker.TryGetSurfaceBounds(IVFieldChecker.MaskType.MT_GREEN, out var greenBounds))
        {
            var holeAsset = GetComponent<IVHoleAssetController>();
            return holeAsset != null ? holeAsset.HolePosition : transform.position;
        }

        var stimp = IVUtil.GetStimpValue();
        var holePos = greenBounds.center;
        for (int i = 0; i < _maxTries; i++)
        {
            Green_hole_pos(greenBounds.center, greenBounds.size.x * _greenAreaRatio, greenBounds.size.z * _greenAreaRatio, stimp, ref holePos);
            if (IVFieldChecker.GetFieldMask(holePos) == IVFieldChecker.MaskType.MT_GREEN)
                return holePos;
        }

        holePos = greenBounds.center;
        IVUtil.GetFieldHeight(holePos, out float height);
        holePos.y = height;
        return holePos;
    }

    /// <summary>
    /// A random spot within w by h around the green centre, set on the ground when there is one.
    /// The faster the green (higher stimp), the closer to the centre, where it is flattest:
    /// the full area up to stimp 8, half of it from stimp 16.
    /// </summary>
    public static void Green_hole_pos(Vector3 greenCenter, float w, float h, float stimp, ref Vector3 holePos)
    {
        float spread = Mathf.Clamp(8f / Mathf.Max(stimp, 0.01f), 0.5f, 1f);
        var pos = new Vector3(greenCenter.x + Random.Range(-w / 2, w / 2) * spread,
                              greenCenter.y,
                              greenCenter.z + Random.Range(-h / 2, h / 2) * spread);
        IVUtil.GetFieldHeight(pos, out float height);
        pos.y = height;
        holePos = pos;
    }
    #endregion
}
