/*
 * Fills a scorecard. The par row and its front and back subtotals come from the course manager,
 * and each player row i is filled from _playerSO[i], which is hidden when that player is not
 * playing. Ranks come from totalScore, lowest first, with ties sharing a rank. The two
 * InitializeScoreBoard overloads differ only in that one first replaces _playerSO.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVScoreBoard : MonoBehaviour
{
    [Serializable]
    public struct ScoreboardItem
    {
        public Image colorImage;
        public GameObject playerGameObject;
        public TMP_Text name;
        public List<TMP_Text> scoreList;
        public List<TMP_Text> subtotal;
        public TMP_Text total;
        public TMP_Text points;
        public TMP_Text rankingText;
    }

    [SerializeField]
    private TMP_Text _courseName;

    [SerializeField]
    private ScoreboardItem _parInfo;

    [SerializeField]
    private List<ScoreboardItem> _playerList;

    /// <summary>
    /// Indexed in step with _playerList, so it needs at least as many entries.
    /// </summary>
    [SerializeField]
    private IVPlayerInfoSO[] _playerSO;

    public void InitializeScoreBoard(int holeNum)
    {
        UpdateRankingTexts();
        _courseName.text = IVGolfCourseManager.Instance.CurrentGCInfo.GolfCourseName;
        int[] parArray = IVGolfCourseManager.Instance.GetParInfoArray();
        int total, sub9, sub18;
        // Sums run over the par row's cell count, not parArray.Length, so parArray needs at least
        // that many values.
        GetSubTotals(parArray, out total, out sub9, out sub18);

        //Set ParInfo
        _parInfo.subtotal[0].text = sub9.ToString();
        _parInfo.subtotal[1].text = sub18.ToString();
        _parInfo.total.text = total.ToString();
        for (int i = 0; i < parArray.Length; i++)
        {
            _parInfo.scoreList[i].text = parArray[i].ToString();
        }

        PlayerSetting(holeNum);
    }

    public void InitializeScoreBoard(int holeNum, IVPlayerInfoSO[] playerSO)
    {
        _playerSO = playerSO;
        UpdateRankingTexts();
        _courseName.text = IVGolfCourseManager.Instance.CurrentGCInfo.GolfCourseName;
        int[] parArray = IVGolfCourseManager.Instance.GetParInfoArray();
        int total, sub9, sub18;
        GetSubTotals(parArray, out total, out sub9, out sub18);

        //Set ParInfo
        _parInfo.subtotal[0].text = sub9.ToString();
        _parInfo.subtotal[1].text = sub18.ToString();
        _parInfo.total.text = total.ToString();
        for (int i = 0; i < parArray.Length; i++)
        {
            _parInfo.scoreList[i].text = parArray[i].ToString();
        }

        PlayerSetting(holeNum);
    }

    private void GetSubTotals(int[] scoreArray, out int total, out int sub9, out int sub18)
    {
        total = 0;
        sub9 = 0;
        sub18 = 0;
        for (int i = 0; i < _parInfo.scoreList.Count; i++)
        {
            // Cells 0 to 8 go to the front subtotal and the rest to the back; 18 pars of 4 give
            // 36, 36 and a total of 72.
            if (i < 9)
            {
                sub9 += scoreArray[i];
            }
            else
            {
                sub18 += scoreArray[i];
            }
            total += scoreArray[i];
        }

    }

    private void UpdateRankingTexts()
    {
        int[] ranking = new int[_playerList.Count];

        for (int i = 0; i < ranking.Length; ++i)
        {
            ranking[i] = _playerSO[i].totalScore;
        }
        // Sorted ascending, so the lowest total score ranks first.
        Array.Sort(ranking);

        for (int i = 0; i < _playerList.Count; ++i)
        {
            int rank = 1;
            // Rank is one plus the index of the first equal score in the sorted array, so totals
            // 70, 72, 72, 75 rank 1, 2, 2, 4. Rows of non-playing players are ranked too.
            for (int j = 0; j < ranking.Length; ++j)
            {
                if (_playerSO[i].totalScore == ranking[j])
                {
                    break;
                }
                ++rank;
            }
            _playerList[i].rankingText.text = rank.ToString();
        }
    }

    public void PlayerSetting(int holeNum)
    {
        for (int i = _playerList.Count - 1; i >= 0; --i)
        {
            _playerList[i].playerGameObject.SetActive(_playerSO[i].isPlaying);

            if (_playerSO[i].isPlaying)
            {
                _playerList[i].colorImage.color = _playerSO[i].color;
                _playerList[i].name.text = _playerSO[i].nickname;
                // The total cell shows totalShotCount, while ranking uses totalScore.
                _playerList[i].total.text = _playerSO[i].totalShotCount.ToString();
                // holeNum is inclusive: 2 fills cells 0, 1 and 2 and leaves later cells as they
                // were.
                for (int j = 0; j <= holeNum; j++)
                {
                    _playerList[i].scoreList[j].text = _playerSO[i].scoreArray[j].ToString();
                }

                _playerList[i].points.text = _playerSO[i].earnPoints.ToString();
                _playerList[i].subtotal[0].text = _playerSO[i].subTotal9.ToString();
                _playerList[i].subtotal[1].text = _playerSO[i].subTotal18.ToString();
            }
        }
    }
}
