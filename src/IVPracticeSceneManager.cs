/*
 * Base class for practice scene managers. It holds the cubemap controller and lists of image names
 * whose names encode capture positions. It offers helpers to find the image nearest to a point and
 * to place a bound camera near a ball's carry point. Subclasses supply the ball start position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class IVPracticeSceneManager : IVSceneManager
{
    [Space]
    [SerializeField] protected IVCubemapController _cubemapController;

    protected Vector3 _boundPosition;
    protected string _shotImagePath;
    protected string _boundImagePath;
    public readonly List<string> ShotImageList = new List<string>();
    public readonly List<string> BoundImageList = new List<string>();

    public abstract Vector3 FindBallStartPosition();

    protected virtual Vector3 FindBoundCameraPosition(Vector3 ballStartPosition, Vector3 ballTargetPosition, Vector3 carryPosition)
    {
        const float cameraDist = 7.5f;
        var fairwayToHole = ballTargetPosition - ballStartPosition;
        var fairwayToBall = carryPosition - ballStartPosition;
        // The carry point is projected onto the start-to-target line, and the camera goes 7.5 from
        // the carry point toward that line. Example: start (0,0,0), target (0,0,100) and carry
        // (5,0,50) give a projection of (0,0,50) and a camera at (-2.5,0,50). A carry point on the
        // line gives a zero direction, so the camera sits at the carry point.
        var dir =(FindProjectionPointVector(ballStartPosition, fairwayToBall, fairwayToHole) - carryPosition).normalized;
        return carryPosition + dir * cameraDist;
    }

    /// <summary>
    /// Returns the image nearest to pos. A name that does not parse is logged and skipped; an empty
    /// list throws at the return.
    /// </summary>
    public string GetClosestImage(Vector3 pos, List<string> list)
    {
        float minimum = float.PositiveInfinity;
        int minimumIdx = 0;
        for (int i = 0; i < list.Count; i++)
        {
            try
            {
                var v = ImagePathToVector3(list[i]);
                // Squared distances give the same order as real distances without a square root.
                if (minimum > (v - pos).sqrMagnitude)
                {
                    minimum = (v - pos).sqrMagnitude;
                    minimumIdx = i;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        return list[minimumIdx];
    }

    protected Vector3 FindProjectionPointVector(Vector3 startPoint, Vector3 from, Vector3 onTo)
    {
        // Scalar projection of from onto onTo. A zero onTo divides by zero.
        var t = Vector3.Dot(from, onTo) / onTo.sqrMagnitude;
        return startPoint + onTo * t;
    }

    public Vector3 ImagePathToVector3(string fileName)
    {
        // Names are split on '_' and need at least 6 parts. x, y and z are the 4th, 3rd and 2nd
        // parts from the end. Example: "p_q_1.5_2_3_r" gives (1.5, 2, 3). float.Parse uses the
        // current culture.
        var parsedArray = fileName.Split('_');
        var length = parsedArray.Length;

        if (parsedArray.Length < 6)
        {
            throw new Exception("Image file Name dose not fit in format");
        }
        
        var x = float.Parse(parsedArray[length - 4]);
        var y = float.Parse(parsedArray[length - 3]);
        var z = float.Parse(parsedArray[length - 2]);
        
        return new Vector3(x, y, z);
    }
}
