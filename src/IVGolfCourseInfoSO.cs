using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The course list asset, loaded by key "golf_course_info_datas".
/// </summary>
[CreateAssetMenu(fileName = "GolfCourseInfoSO", menuName = "ScriptableObjects/GolfCourseInfoSO")]
public class IVGolfCourseInfoSO : ScriptableObject
{
    public List<GolfCourseInfo> golfCourseInfoDatas = new List<GolfCourseInfo>();
}
