using UnityEngine;

/// <summary>
/// Small helpers shared by the scenes: field positions, distances on the ground plane, layers,
/// units and the green speed.
/// </summary>
public static class IVUtil
{
    private const float MENU_ASPECT = 16f / 9f;

    #region Field
    /// <summary>
    /// The point on the ground under v, lifted by the ball radius; v unchanged off the ground.
    /// </summary>
    public static Vector3 GetFieldBallPosition(Vector3 v)
    {
        IVFieldChecker.GetFieldMask(v, height => v.y = height + IVGlobalConstants.IV_BALL_RADIUS);
        return v;
    }

    public static bool CheckOnGreen(IVFieldChecker.MaskType maskType)
    {
        return maskType == IVFieldChecker.MaskType.MT_GREEN;
    }

    /// <summary>
    /// Ground height under v; false (and v.y) off the ground.
    /// </summary>
    public static bool GetFieldHeight(Vector3 v, out float height)
    {
        float groundHeight = v.y;
        bool found = false;
        IVFieldChecker.GetFieldMask(v, h => { groundHeight = h; found = true; });
        height = groundHeight;
        return found;
    }

    /// <summary>
    /// The point `distance` from start along the hole's centre line (points ordered from tee to
    /// green): walks the line from start's nearest point and returns where it leaves the circle of
    /// that radius; the line's last point when it never does, its nearest point when that already
    /// lies farther.
    /// </summary>
    public static Vector2 FindTargetPoint(Vector2 start, float distance, Vector2[] centerPoints)
    {
        if (centerPoints == null || centerPoints.Length == 0)
            return start;
        if (centerPoints.Length == 1)
            return centerPoints[0];

        // Nearest point of the line to start.
        int segment = 0;
        float segmentT = 0;
        float nearest = float.PositiveInfinity;
        for (int i = 0; i < centerPoints.Length - 1; i++)
        {
            Vector2 a = centerPoints[i];
            Vector2 ab = centerPoints[i + 1] - a;
            float lengthSq = ab.x * ab.x + ab.y * ab.y;
            float t = lengthSq > 0 ? Mathf.Clamp(((start.x - a.x) * ab.x + (start.y - a.y) * ab.y) / lengthSq, 0, 1) : 0;
            float d = Vector2.Distance(a + new Vector2(ab.x * t, ab.y * t), start);
            if (d < nearest)
            {
                nearest = d;
                segment = i;
                segmentT = t;
            }
        }

        if (nearest >= distance)
        {
            Vector2 a = centerPoints[segment];
            Vector2 ab = centerPoints[segment + 1] - a;
            return a + new Vector2(ab.x * segmentT, ab.y * segmentT);
        }

        for (int i = segment; i < centerPoints.Length - 1; i++)
        {
            Vector2 a = centerPoints[i];
            Vector2 ab = centerPoints[i + 1] - a;
            Vector2 sa = a - start;
            // |sa + t ab| = distance, the larger root is where the line leaves the circle.
            float qa = ab.x * ab.x + ab.y * ab.y;
            float qb = 2 * (sa.x * ab.x + sa.y * ab.y);
            float qc = sa.x * sa.x + sa.y * sa.y - distance * distance;
            float disc = qb * qb - 4 * qa * qc;
            if (qa <= 0 || disc < 0)
                continue;

            float t = (-qb + Mathf.Sqrt(disc)) / (2 * qa);
            float from = i == segment ? segmentT : 0;
            if (t >= from && t <= 1)
                return a + new Vector2(ab.x * t, ab.y * t);
        }

        return centerPoints[centerPoints.Length - 1];
    }

    public static Vector2 ConvertVectorXZ(Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static float DistanceXZ(Vector3 a, Vector3 b)
    {
        return Vector2.Distance(ConvertVectorXZ(a), ConvertVectorXZ(b));
    }
    #endregion

    #region Layers
    public static int FindLayerIndex(string layerName)
    {
        return LayerMask.NameToLayer(layerName);
    }

    /// <summary>
    /// A layer mask of the named layers; unknown names are left out.
    /// </summary>
    public static int FilterLayer(params string[] layerNames)
    {
        int mask = 0;
        foreach (var layerName in layerNames)
        {
            int index = FindLayerIndex(layerName);
            if (index >= 0)
                mask |= 1 << index;
        }
        return mask;
    }
    #endregion

    #region View
    /// <summary>
    /// Fits the camera's view to a centred 16:9 area of the screen less the margins (pixels), with
    /// bars on the other sides.
    /// </summary>
    public static void SetCameraLetterBoxMenu(Camera camera, float marginLeft, float marginRight, float marginBottom)
    {
        if (camera == null || Screen.width <= 0 || Screen.height <= 0)
            return;

        float width = Screen.width - marginLeft - marginRight;
        float height = Screen.height - marginBottom;
        float viewWidth = width;
        float viewHeight = height;
        if (width / height > MENU_ASPECT)
            viewWidth = height * MENU_ASPECT;
        else
            viewHeight = width / MENU_ASPECT;

        camera.rect = new Rect((marginLeft + (width - viewWidth) / 2) / Screen.width,
                               (marginBottom + (height - viewHeight) / 2) / Screen.height,
                               viewWidth / Screen.width,
                               viewHeight / Screen.height);
    }

    /// <summary>
    /// One easing step of a progress value toward target: a tenth of the gap, snapping onto the
    /// target once within 0.005.
    /// </summary>
    public static float CalculateProgressValue(float current, float target)
    {
        float next = current + (target - current) * 0.1f;
        if (Mathf.Abs(target - next) < 0.005f)
            next = target;
        return next;
    }
    #endregion

    #region Units
    public static float YardToMeter(float yard)
    {
        return yard * 0.9144f;
    }

    public static float FeetToMeter(float feet)
    {
        return feet * 0.3048f;
    }

    /// <summary>
    /// The stimpmeter reading (feet) of the green speed setting.
    /// </summary>
    public static float GetStimpValue()
    {
        switch (IVGameSettingManager.GreenSpeed)
        {
            case GreenSpeedOption.Slow:
                return 8f;
            case GreenSpeedOption.Fast:
                return 12f;
            default:
                return 10f;
        }
    }
    #endregion
}
