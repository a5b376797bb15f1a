/*
 * Drives the ball-ready panel from the shared ball-ready data. Each status update reaches
 * OnReadyDataValueChanged, which dispatches to one handler per status and then stores the status
 * in _previousStatus, so handlers raise ShotReady, ShotUnready and sounds only on transitions. A
 * Shot event closes _isReady, and updates are ignored until InitializedScene reopens it. With a
 * swing-stick club, BallReady starts a looping stick animation and only StickReady counts as
 * ready; other clubs count BallReady. Each status handler does nothing in a game scene whose next
 * shot uses the cubemap, while Update blinks the arrow regardless.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class IVReadyZoneUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform       _ballIconRect; 
    [SerializeField]
    private GameObject          _parent;
    [SerializeField]
    private Image               _arrowImage;

    [SerializeField]
    private RectTransform       _stick;
    /// <summary>
    /// Status from the last update. Handlers compare it with &gt;= against BallReady and
    /// StickReady, so the enum's declared order decides which changes count as losing readiness.
    /// </summary>
    private IVBallReadyStatus   _previousStatus;
    /// <summary>
    /// Running stick animation, or null when none runs; OnBallReady checks it so only one loop
    /// exists.
    /// </summary>
    private Coroutine           animStickCoroutine;
    /// <summary>
    /// Blink state: _time climbs to _blinkDuration, then _minAlpha and _maxAlpha swap, so the arrow
    /// fades from 0 to 1 over 1.5 s and back over the next 1.5 s.
    /// </summary>
    private float               _blinkDuration = 1.5f;
    private Color               _arrowColor;
    private float               _time;
    private float               _minAlpha;
    private float               _maxAlpha = 1;
    /// <summary>
    /// Cleared by OnShot and set again only by the non-cubemap branch of OnInitializedScene.
    /// </summary>
    private bool                _isReady = true;
    
    private void Awake()
    {
        // Cached once so Update rewrites only the alpha and keeps the image's authored RGB.
        _arrowColor = _arrowImage.color;
    }
    private void OnEnable()
    {
        IVGameData.BallReadyData.AddListener(OnReadyDataValueChanged);
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        IVGameEvent.AddListener(IVGameEventEnum.DeviceDisconnected, OnNoFound);
        IVGameEvent.AddListener(IVGameEventEnum.Shot, OnShot);
    }

    private void OnDisable()
    {
        IVGameData.BallReadyData.RemoveListener(OnReadyDataValueChanged);
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitializedScene);
        IVGameEvent.RemoveListener(IVGameEventEnum.DeviceDisconnected, OnNoFound);
        IVGameEvent.RemoveListener(IVGameEventEnum.Shot, OnShot);
    }

    private void OnInitializedScene()
    {
        if (IVSceneController.IsAnyGameScene && IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            _parent.gameObject.SetActive(false);
        }
        else
        {
            // Resetting to NoFound makes the next BallReady or StickReady count as a new
            // transition, which replays the ready sound and event.
            _previousStatus = IVBallReadyStatus.NoFound;    
            _isReady = true;
        }
    }

    private void OnReadyDataValueChanged(IVBallReadyStatus status, Vector3 ballPos)
    {
        if(gameObject.activeInHierarchy == false)
        {
            return;
        }

        if(_isReady == false)
        {
            return;
        }

        switch (status)
        {
            case IVBallReadyStatus.NoFound:
                OnNoFound();
                break;
            case IVBallReadyStatus.Found:
                OnFound(ballPos);
                break;
            case IVBallReadyStatus.BallReady:
                OnBallReady(ballPos);
                break;
            case IVBallReadyStatus.StickReady:
                OnStickReady();
                break;
            default:
                break;
        }

        // Stored even when a handler returned early for the cubemap case.
        _previousStatus = status;
    }

    private void OnNoFound()
    {
        if (IVSceneController.IsAnyGameScene && IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            return;
        }

        _parent.gameObject.SetActive(true);
        _ballIconRect.gameObject.SetActive(false);
        
        // Leaving BallReady or StickReady announces ShotUnready once.
        if (_previousStatus >= IVBallReadyStatus.BallReady)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.ShotUnready);
        }

        // Here the stick loop is stopped only for swing-stick clubs; OnFound stops it for any
        // club.
        if (IVGameData.CurrentPlayer.currentClub.isSwingStick && animStickCoroutine != null)
        {
            StopCoroutine(animStickCoroutine);
            animStickCoroutine = null;
            _stick.gameObject.SetActive(false);
        }
    }

    private void OnFound(Vector3 ballPos)
    {
        if (IVSceneController.IsAnyGameScene && IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            return;
        }

        UpdateZoneUI(ballPos.x, ballPos.y, ballPos.z);
        _parent.gameObject.SetActive(true);
        _ballIconRect.gameObject.SetActive(true);

        if (_previousStatus >= IVBallReadyStatus.BallReady)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.ShotUnready);
        }

        if (animStickCoroutine != null)
        {
            StopCoroutine(animStickCoroutine);
            animStickCoroutine = null;
            _stick.gameObject.SetActive(false);
        }
        
    }

    private void OnBallReady(Vector3 ballPos)
    {
        if (IVSceneController.IsAnyGameScene && IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            return;
        }

        _ballIconRect.gameObject.SetActive(true);
        UpdateZoneUI(ballPos.x, ballPos.y, ballPos.z);

        // Falling back from StickReady to BallReady withdraws readiness.
        if(_previousStatus >= IVBallReadyStatus.StickReady)
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.ShotUnready);
        }
        
        // Only entering BallReady acts; repeated BallReady updates just move the icon.
        if (_previousStatus != IVBallReadyStatus.BallReady)
        {
            if(IVGameData.CurrentPlayer.currentClub.isSwingStick == false)
            {
                IVSoundManager.PlayShotReady();
                IVGameEvent.RaiseEvent(IVGameEventEnum.ShotReady);
                // Hides the panel after 2 seconds unless readiness was lost meanwhile.
                StartCoroutine(ActiveFalseReadyzoneUI());
            }
            else
            {
                IVSoundManager.PlayStickBallReady();
                _parent.gameObject.SetActive(true);

                if (animStickCoroutine == null)
                {
                    animStickCoroutine = StartCoroutine(AnimStickCoroutine());
                }
            }
        }
    }

    private void OnStickReady()
    {
        if (IVSceneController.IsAnyGameScene && IVGameData.CurrentPlayer.nextShotUseCubemap)
        {
            return;
        }

        _ballIconRect.gameObject.SetActive(true);
        // Entering StickReady signals ready, ends the stick loop and hides the panel; repeated
        // StickReady updates only keep the icon visible.
        if (_previousStatus != IVBallReadyStatus.StickReady)
        {
            IVSoundManager.PlayShotReady();
            IVGameEvent.RaiseEvent(IVGameEventEnum.ShotReady);

            if (animStickCoroutine != null)
            {
                StopCoroutine(animStickCoroutine);
                animStickCoroutine = null;
                _stick.gameObject.SetActive(false);
            }

            _parent.gameObject.SetActive(false);
        }
    }

    private void OnShot()
    {
        // Status updates are ignored from now until the next InitializedScene.
        _isReady = false;
    }

    public void Hide()
    {
        _parent.SetActive(false);
    }

    private void Update()
    {
        // Example: with _minAlpha 0 and _maxAlpha 1, at _time 0.75 the alpha is 0.5.
        _arrowColor.a = Mathf.Lerp(_minAlpha, _maxAlpha, _time / _blinkDuration);
        _arrowImage.color = _arrowColor;

        _time += Time.deltaTime;

        if(_time > _blinkDuration)
        {
            // Resetting to 0 rather than subtracting drops the last frame's overshoot.
            _time = 0;
            float temp = _maxAlpha;
            _maxAlpha = _minAlpha;
            _minAlpha = temp;
        }
    }

    private void UpdateZoneUI(float bx, float by, float bz)
    {
        // Ball y maps to UI x and negated ball x maps to UI y, both scaled by 300/450. For
        // example, by 300 gives 200, which is then clamped to 150, so any coordinate beyond ±225
        // pins the icon to the edge.
        float widthScale = by * (300 / 450f);
        float heightScale = -bx * (300 / 450f);

        if (widthScale < -150)
        {
            widthScale = -150; 
        }
        else if (widthScale > 150)
        {
            widthScale = 150;
        }

        if (heightScale < -150)
        {
            heightScale = -150;
        }
        else if (heightScale > 150)
        {
            heightScale = 150;
        }

        _ballIconRect.anchoredPosition = new Vector3(widthScale, heightScale, 0);
    }

    private IEnumerator ActiveFalseReadyzoneUI()
    {
        yield return IVYieldInstructionCache.WaitForSeconds(2);
        // A ball lost or moved meanwhile keeps the zone that its status showed.
        if (_previousStatus >= IVBallReadyStatus.BallReady) _parent.SetActive(false);
    }

    private IEnumerator AnimStickCoroutine()
    {
        _stick.gameObject.SetActive(true);
        // Unity reads local Euler angles back in the range 0 to 360, so -40 reads as 320 on the
        // next check.
        _stick.localEulerAngles = new Vector3(0, 0, -40);
        while (true)
        {
            // Turns at 30 degrees per second: from 320 the angle passes 360 and wraps to near 0
            // after about 1.33 s.
            _stick.localEulerAngles = new Vector3(0, 0, _stick.localEulerAngles.z + Time.deltaTime * 30);

            // True only once the angle has wrapped past 360, at the end of each swing; the stick
            // then holds for 1 s and restarts at -40.
            if (_stick.localEulerAngles.z < 320 && _stick.localEulerAngles.z >= 0)
            {
                yield return IVYieldInstructionCache.WaitForSeconds(1);
                _stick.localEulerAngles = new Vector3(0, 0, -40);
            }

            yield return null;
        }
    }
}
