/*
 * Shows notices when a hole or shot ends. OB, hazard and concede events fade in their texts.
 * HoleOut sends the player's score through the static delegate to HoleInNoticeDelegateSetup, which
 * picks a notice word, plays its sound, sets the background and fades in the score text. Each fade
 * holds until 3 s after it began, then clears the text and hides the background. InitializedScene
 * hides every notice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

[DefaultExecutionOrder(10)]
public class IVShotDoneUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text       _socreText;

    [SerializeField]
    private Image          _backgroundImage;
    [SerializeField]
    private Sprite[]       _backgrounds;

    [Space]
    [SerializeField]
    private TMP_Text       _concede_text;
    [Space]
    [SerializeField]
    private TMP_Text       _obText;

    [SerializeField]
    private TMP_Text       _hazardText;

    public delegate void HoleInNoticeDelegate(int score, bool concede = false, bool doublePar = false ,bool holeInOne = false);
    /// <summary>
    /// Static and shared: each live instance adds itself in Start before listening for HoleOut, so
    /// OnHoleOut has at least this subscriber when it invokes the delegate.
    /// </summary>
    public static HoleInNoticeDelegate _holeInNoticeDelegate;

    private void Start()
    {
        _holeInNoticeDelegate += HoleInNoticeDelegateSetup;

        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        IVGameEvent.AddListener(IVGameEventEnum.OB, OnOB);
        IVGameEvent.AddListener(IVGameEventEnum.Hazard, OnHazard);
        IVGameEvent.AddListener(IVGameEventEnum.HoleOut, OnHoleOut);
        IVGameEvent.AddListener(IVGameEventEnum.Concede, OnConcede);

        HideScore();
    }

    private void OnDestroy()
    {
        _holeInNoticeDelegate -= HoleInNoticeDelegateSetup;
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        IVGameEvent.RemoveListener(IVGameEventEnum.OB, OnOB);
        IVGameEvent.RemoveListener(IVGameEventEnum.Hazard, OnHazard);
        IVGameEvent.RemoveListener(IVGameEventEnum.HoleOut, OnHoleOut);
        IVGameEvent.RemoveListener(IVGameEventEnum.Concede, OnConcede);
    }

    private void OnInitializedScene()
    {
        _obText.enabled = false;
        _hazardText.enabled = false;
        _concede_text.enabled = false;
        HideScore();
    }

    private void OnHazard    () { _hazardText.enabled = true;  StartCoroutine(TextAnimator(_hazardText));    }

    private void OnOB        () { _obText.enabled = true;      StartCoroutine(TextAnimator(_obText));        }

    private void OnHoleOut   ()
    {
        // With par 4, a score of 4 sets doublePar and shows DOUBLE PAR; a score of 3 shows TRIPLE
        // BOGEY.
        bool doublePar = IVGameData.CurrentPlayer.score >= IVGolfCourseManager.Instance.CurrentHolePar;
        _holeInNoticeDelegate(IVGameData.CurrentPlayer.score, false, doublePar);
    }

    private void OnConcede   () { _concede_text.enabled = true; StartCoroutine(TextAnimator(_concede_text)); }

    private void HoleInNoticeDelegateSetup(int score, bool concede, bool doublePar, bool holeInOne)
    {
        Debug.Log("score=" + score + ", concede=" + concede + ", doublePar=" + doublePar);
        _socreText.text = GetNotice(score, doublePar, holeInOne);
        
        IVSoundManager.PlayScoreSound(GetNotice(score, doublePar, holeInOne));
        ShowScore(score);
        StartCoroutine(TextAnimator(_socreText));

        if (concede)
            StartCoroutine(TextAnimator(_concede_text));
    }

    private string GetNotice(int score, bool doublePar, bool holeInOne)
    {
        // Precedence is double par, then hole in one, then the score. OnHoleOut never passes
        // holeInOne, so it stays false on that path.
        if (doublePar)
            return "DOUBLE PAR";

        if (holeInOne)
            return "HOLE IN ONE";

        // Covers scores -4 to 5; any other score gives BUG PLAY.
        switch (score)
        {
            case -4:
                return "CONDOR";
            case -3:
                return "ALBATROSS";
            case -2:
                return "EAGLE";
            case -1:
                return "BIRDIE";
             case 0:
                return "PAR";
             case 1:
                return "BOGEY";
             case 2:
                return "DOUBLE BOGEY";
             case 3:
                return "TRIPLE BOGEY";
             case 4:
                return "QUADRUPLE BOGEY";
             case 5:
                return "DOUBLE PAR";
             default:
                return "BUG PLAY";
        }
    }

    private IEnumerator TextAnimator(TMP_Text text)
    {
        float alpha = 0;
        float time = 0;

        // Alpha rises by 1/32 per frame, not per second, so the fade takes 32 frames. time keeps
        // counting, so the hold ends 3 s after the start.
        while(alpha < 1)
        {
            time += Time.deltaTime;
            alpha += 1 / 32.0f;
            // The text is tinted white whatever its authored color.
            text.color = new Color(1, 1, 1, alpha);
            yield return null;
        }

        while (time < 3)
        {
            time += Time.deltaTime;
            yield return null;
        }
        
        text.color = new Color(1, 1, 1, 0);

        // Runs after any animated notice, so an OB or hazard text also hides the score background.
        HideScore();
    }

    private void ShowScore(int score)
    {
        if (score > 0)
        {
            // Over par uses sprite 3; par uses 0, one under uses 1, and two or more under uses 2,
            // so at least four sprites are needed.
            _backgroundImage.sprite = _backgrounds[3];
        }
        else
        {
            int index = Math.Abs(score);
            if (index > 2)
                index = 2;
            _backgroundImage.sprite = _backgrounds[index];
        }
        _backgroundImage.gameObject.SetActive(true);
    }

    private void HideScore()
    {
        _backgroundImage.gameObject.SetActive(false);
    }
}
