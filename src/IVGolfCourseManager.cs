using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the course list and the round's courses: the front nine from one course, the back nine
/// from another (or the same), and the current hole.
/// </summary>
public class IVGolfCourseManager : SingletonMonoBehaviour<IVGolfCourseManager>
{
    public const string COURSE_INFO_KEY = "golf_course_info_datas";
    private const int ROUND_HOLES = 18;
    private const int NINE = 9;

    private readonly List<GolfCourseInfo> _courseInfos = new List<GolfCourseInfo>();
    private GolfCourseInfo _front9Course;
    private GolfCourseInfo _back9Course;

    /// <summary>
    /// Hole of the round, 0 to 17; -1 before the first hole, since the hole state adds one first.
    /// </summary>
    public int HoleNum { get; set; } = -1;

    /// <summary>
    /// The hole's number in its own course, from 1, as used in asset names.
    /// </summary>
    public int CourseNum => GetCourseHoleNum(HoleNum);

    /// <summary>
    /// The course of the current hole; before a round, the saved course while a save is loaded
    /// (IVGameSaveManager.IsLoad), else the course GM_Course names.
    /// </summary>
    public GolfCourseInfo CurrentGCInfo => _front9Course == null ? (IVGameSaveManager.IsLoad ? IVGameSaveManager.Instance.loadedCourse : GetGCInfo(IVGameSettingManager.GM_Course)) : GetHoleCourse(HoleNum);

    public int CurrentHolePar => CurrentGCInfo.pars[CourseNum - 1];

    #region MonoBehaviour
    protected override void OnAwake()
    {
        IVSceneController.AddListener(OnSceneChanged);
    }

    private void OnDestroy()
    {
        IVSceneController.RemoveListener(OnSceneChanged);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Loads the course list; onDone runs once it is kept. A failed load shows the error popup,
    /// whose retry restarts the intro.
    /// </summary>
    public IEnumerator GetCourseInfoListFromAddressable(Action onDone)
    {
        bool loaded = false;
        yield return StartCoroutine(IVAddressableManager.Instance.LoadAssetAsync<IVGolfCourseInfoSO>(COURSE_INFO_KEY, true,
            (IVGolfCourseInfoSO result) =>
            {
                _courseInfos.Clear();
                _courseInfos.AddRange(result.golfCourseInfoDatas);
                loaded = true;
            }, new IVRetryCallback(() => IVSceneController.Instance.Restart(), IVRetryCallback.QuitType.Quit)));

        if (loaded)
        {
            onDone?.Invoke();
        }
    }

    /// <summary>
    /// The course with that id, or null.
    /// </summary>
    public GolfCourseInfo GetGCInfo(int id)
    {
        return _courseInfos.Find(info => info.id == id);
    }

    /// <summary>
    /// Starts a round: holes 1 to 9 from the front9 course, 10 to 18 from the back9 course.
    /// </summary>
    public void InitGameCourse(int front9, int back9)
    {
        _front9Course = GetGCInfo(front9);
        _back9Course = GetGCInfo(back9);
        if (_front9Course == null || _back9Course == null)
        {
            Debug.LogError($"Unknown golf course id: front {front9}, back {back9}");
        }
        HoleNum = -1;
    }

    /// <summary>
    /// The par of each of the round's 18 holes.
    /// </summary>
    public int[] GetParInfoArray()
    {
        int[] pars = new int[ROUND_HOLES];
        for (int i = 0; i < ROUND_HOLES; i++)
        {
            var course = _front9Course == null ? CurrentGCInfo : GetHoleCourse(i);
            pars[i] = course.pars[GetCourseHoleNum(i) - 1];
        }
        return pars;
    }
    #endregion

    #region Private Methods
    private GolfCourseInfo GetHoleCourse(int holeNum)
    {
        return holeNum < NINE ? _front9Course : _back9Course;
    }

    /// <summary>
    /// Round hole 0 is hole 1; the back nine of an 18-hole course are its holes 10 to 18, of a
    /// nine-hole course its holes 1 to 9.
    /// </summary>
    private int GetCourseHoleNum(int holeNum)
    {
        if (holeNum < NINE)
        {
            return holeNum + 1;
        }
        var course = _back9Course ?? CurrentGCInfo;
        return course != null && course.holes >= ROUND_HOLES ? holeNum + 1 : holeNum - NINE + 1;
    }

    /// <summary>
    /// Any scene change ends the round, so the next one starts from the game settings again.
    /// </summary>
    private void OnSceneChanged(IVSceneEnum scene)
    {
        _front9Course = null;
        _back9Course = null;
        HoleNum = -1;
    }
    #endregion
}
