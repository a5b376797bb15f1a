using System;
using UnityEngine;

/// <summary>
/// One course of the course list: its id, asset key, name, mode, holes and pars.
/// </summary>
[Serializable]
public class GolfCourseInfo
{
    public enum GameMode
    {
        MODE_2D,
        MODE_3D,
    }

    public int id;
    /// <summary>
    /// Asset key of the course; hole assets are named key + two-digit hole number, e.g. "ABC03".
    /// </summary>
    public string key;
    public string GolfCourseName;
    public GameMode gameMode;
    public bool isValid;
    public int holes;
    /// <summary>
    /// Euler angles of the sun over this course.
    /// </summary>
    public Vector3 lightRotation;
    /// <summary>
    /// Par of each hole, hole 1 first.
    /// </summary>
    public int[] pars;
}
