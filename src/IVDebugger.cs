/*
 * Drives an in-game debug panel. It copies live player, shot-result and simulation data into text
 * fields, and shows performance and cache figures. Its buttons and hotkeys fire test shots, move
 * the ball, skip holes and adjust scores. Five ShotDataInput rows edit the shared shot data, and
 * presets are written through the shot generator. The panel slides in and out through one
 * coroutine at a time: it is shown on scene init and hidden on shots and mode switches, which also
 * re-parent it to another canvas. Ball moves end in GoToCoroutine, which places the ball and then
 * raises BallStop and ShotDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class IVDebugger : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake with a component on this object when left unassigned in the Inspector.
    /// </summary>
    public IVShotGenerator shotGenerator; // 샷 제너레이터

    [Space]
    public Image _toggleButtonArrowImage;

    [Space]
    public ShotDataInput speed;
    public ShotDataInput angle;
    public ShotDataInput direction;
    public ShotDataInput spinRate;
    public ShotDataInput spinAxis;

    [Space]
    public TMP_InputField goToInputFieldX;
    public TMP_InputField goToInputFieldY;
    public TMP_InputField goToInputFieldZ;
    public TMP_InputField toHoleInputField;
    public TMP_InputField randomShotInputField;

    [Space]
    public TMP_Text playerText;
    public TMP_Text playerShotCountText;
    public TMP_Text ballPositionText;
    public TMP_InputField windSpeedInputField;
    public TMP_InputField windDirectionInputField;
    public TMP_Text targetPositionText;
    public TMP_Text holecupPositionText;
    public TMP_Text rotationText;
    public TMP_Text maskTypeText;
    public TMP_Text obText;
    public TMP_Text hazardText;

    [Space]
    public TMP_Text hgStautsText;
    public TMP_Text readyStatusText;

    [Space]
    public TMP_Text resolutionText;
    public TMP_Text fpsText;

    public TMP_Text CPUTimeText;
    public TMP_Text GPUTimeText;

    public TMP_Text gcMemoryText;
    public TMP_Text unityMemoryText;
    public TMP_Text totalMemoryText;

    public IVDebugLogger debugLogger;
    [Space]
    public TMP_Text httpCacheSizeText;
    public TMP_Text addressablleCacheSizeText;

    [Space]
    public GameObject[] gameOnly;
    /// <summary>
    /// Deactivated in Start unless _isDevelopBuildMode is set.
    /// </summary>
    public GameObject[] developBuildOnly;
    /// <summary>
    /// Every entry is deactivated in Start, with no condition.
    /// </summary>
    public GameObject[] mobileOnly;

    [Space]
    public TMP_Text shotResultStartPositionText;
    public TMP_Text shotResultTargetPositionText;
    public TMP_Text shotResultApexPositionText;
    public TMP_Text shotResultCarryPositionText;
    public TMP_Text shotResultStopPositionText;
    public TMP_Text shotResultSideErrorText;

    [Space]
    public TMP_Text shotSimulatedStartPositionText;
    public TMP_Text shotSimulatedTargetPositionText;
    public TMP_Text shotSimulatedApexPositionText;
    public TMP_Text shotSimulatedCarryPositionText;
    public TMP_Text shotSimulatedStopPositionText;
    public TMP_Text shotSimulatedSideErrorText;

    private RectTransform _rectTransform;

    /// <summary>
    /// Smoothed frame time in seconds, an exponential moving average kept by Update for the FPS
    /// readout.
    /// </summary>
    private float deltaTime = 0f;
    /// <summary>
    /// Flipped by each ScoreBoard call; true while the board is open.
    /// </summary>
    private bool _scoreboardMode = false;
    /// <summary>
    /// The running slide animation, kept so Show or Hide can stop it before starting the next one.
    /// </summary>
    private Coroutine _showHideCoroutine;
    /// <summary>
    /// Gates the CPU/GPU readouts and the developBuildOnly objects; Awake sets it false.
    /// </summary>
    private bool _isDevelopBuildMode;

    private void Awake()
    {
        if (shotGenerator == null)
        {
            shotGenerator = gameObject.GetOrAddComponent<IVShotGenerator>(); // 없으면 Add
        }

        _rectTransform = GetComponent<RectTransform>();

        // Each row binds its slider and input to one shot-data value; OnDestroy calls Dispose on
        // the same five rows to unhook their global listeners, so a new row needs both calls.
        speed.Init(ShotDataEnum.Speed);
        angle.Init(ShotDataEnum.Angle);
        direction.Init(ShotDataEnum.Direction);
        spinRate.Init(ShotDataEnum.SpinRate);
        spinAxis.Init(ShotDataEnum.SpinAxis);

        // Starts from the same values as preset 0.
        shotGenerator.SetShotData(65, 13, 0, 2000, 0);

        _isDevelopBuildMode = false;

        // Text that does not parse as a float is ignored, leaving the wind value unchanged.
        windSpeedInputField.onEndEdit.AddListener((value) =>
        {
            if (float.TryParse(value, out float windSpeed))
            {
                IVGameData.WindSpeed = windSpeed;
            }
        });

        windDirectionInputField.onEndEdit.AddListener((value) =>
        {
            if (float.TryParse(value, out float windDirection))
            {
                IVGameData.WindDirection = windDirection;
            }
        });

        // OnDestroy removes these same four subscriptions, so any new event must be added and
        // removed in both places.
        IVGameEvent.AddListener(IVGameEventEnum.InitializedScene, OnInitialized);
        IVGameEvent.AddListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.AddListener(IVGameEventEnum.SwitchDataMode, OnDataMode);
        IVGameEvent.AddListener(IVGameEventEnum.SwitchGraphicMode, OnGraphicMode);
    }

    private void OnDestroy()
    {
        speed.Dispose();
        angle.Dispose();
        direction.Dispose();
        spinRate.Dispose();
        spinAxis.Dispose();
        
        IVGameEvent.RemoveListener(IVGameEventEnum.InitializedScene, OnInitialized);
        IVGameEvent.RemoveListener(IVGameEventEnum.Shot, OnShot);
        IVGameEvent.RemoveListener(IVGameEventEnum.SwitchDataMode, OnDataMode);
        IVGameEvent.RemoveListener(IVGameEventEnum.SwitchGraphicMode, OnGraphicMode);
    }

    private void Start()
    {
        // Cache sizes and resolution are read once here, not each frame.
        CalculateSize();
        resolutionText.text = $"{Screen.width}x{Screen.height}";

        if(!IVSceneController.IsAnyGameScene)
        {
            for (int i = 0; i < gameOnly.Length; i++)
                gameOnly[i].SetActive(false);
        }
        
        if(!_isDevelopBuildMode)
        {
            for(int i = 0; i < developBuildOnly.Length; i++)
                developBuildOnly[i].SetActive(false);
        }
        
        for(int i = 0; i < mobileOnly.Length; i++)
            mobileOnly[i].SetActive(false);
    }

    private void Update()
    {
        // Moves the average 10% toward the latest frame time: from 16.7 ms, a 20 ms frame gives
        // 16.7 + (20 - 16.7) * 0.1 ≈ 17.0 ms.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        // The modifiers only need to be held, while GetKeyDown makes F1 fire once per press.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F1)) // LeftControl + LeftShift + F1
        {
            Toggle();
        }

        // These run every frame the object is active, whether the panel is slid in or out.
        if (Input.GetKeyDown(KeyCode.S)) // S
        {
            shotGenerator.Shot();
        }

        if (Input.GetKeyDown(KeyCode.G)) // G : go to green
        {
            Green();
        }

        if (Input.GetKeyDown(KeyCode.N)) // next hole
        {
            Next();
        }
    }

    /// <summary>
    /// Runs after all Update calls, so the text shows values as they stand at the end of this
    /// frame's updates.
    /// </summary>
    private void LateUpdate()
    {
        // The player's fields show only with a current player; the rest update without one.
        if (IVGameData.CurrentPlayer == null) playerText.text = "Null";
        else
        {
            playerText.text = IVGameData.CurrentPlayer.nickname;
            playerShotCountText.text = IVGameData.CurrentPlayer.shotCount.ToString();
            // The ball and BallFieldInfo are read without checks, so a current player must have
            // both.
            ballPositionText.text = IVGameData.CurrentPlayer.ball.transform.position.ToString();
            targetPositionText.text = IVGameData.TargetPosition.ToString();
            holecupPositionText.text = IVGameData.HolecupPosition.ToString();
            rotationText.text = IVGameData.RotateDirection.ToString();
            maskTypeText.text = IVGameData.CurrentPlayer.BallFieldInfo.MaskType.ToString();
            obText.text = IVGameData.CurrentPlayer.BallFieldInfo.IsOB ? "TRUE" : "FALSE";
            hazardText.text = IVGameData.CurrentPlayer.BallFieldInfo.IsHazard ? "TRUE" : "FALSE";
        }
        
        // The manager singleton and the shared ready, shot-result and simulation data are read
        // every frame with no null check, so they must exist while this panel is active.
        hgStautsText.text = IVHomeGolfManager.Instance.HG_Status.ToString();
        readyStatusText.text = IVGameData.BallReadyData.Status.ToString();

        shotResultStartPositionText.text = IVGameData.ShotResult.StartPosition.ToString();
        shotResultTargetPositionText.text = IVGameData.ShotResult.TargetPosition.ToString();
        shotResultApexPositionText.text = IVGameData.ShotResult.ApexPosition.ToString();
        shotResultCarryPositionText.text = IVGameData.ShotResult.CarryPosition.ToString();
        shotResultStopPositionText.text = IVGameData.ShotResult.StopPosition.ToString();
        shotResultSideErrorText.text = IVGameData.ShotResult.SideError.ToString();

        shotSimulatedStartPositionText.text = IVGameData.SimulationResult.StartPosition.ToString();
        shotSimulatedTargetPositionText.text = IVGameData.SimulationResult.TargetPosition.ToString();
        shotSimulatedApexPositionText.text = IVGameData.SimulationResult.ApexPosition.ToString();
        shotSimulatedCarryPositionText.text = IVGameData.SimulationResult.CarryPosition.ToString();
        shotSimulatedStopPositionText.text = IVGameData.SimulationResult.StopPosition.ToString();
        shotSimulatedSideErrorText.text = IVGameData.SimulationResult.SideError.ToString();

        // Counts frames, not time: 300 frames are 5 seconds only at 60 fps; at 30 fps they are 10
        // seconds.
        if(Time.frameCount % 300 == 0) // every 5 seconds
        {
            // Dividing bytes by 1048576 (1024 squared) gives MiB, e.g. 52428800 bytes shows as
            // 50MB.
            gcMemoryText.text = $"{GC.GetTotalMemory(false) / 1048576.0f}MB";
            unityMemoryText.text = $"{Profiler.GetTotalAllocatedMemoryLong() / 1048576.0f}MB";
            totalMemoryText.text = $"{Profiler.GetTotalReservedMemoryLong() / 1048576.0f}MB";
        }
        
        if(Time.frameCount % 60 == 0) // every 1 seconds
        {
            // Inverse of the smoothed frame time, e.g. 0.0167 s shows about 60.
            fpsText.text = $"{1.0f / deltaTime}";

            if(_isDevelopBuildMode)
            {
                // The 00.0 format pads to two integer digits and one decimal, e.g. 7.46 shows as
                // 07.5.
                CPUTimeText.text = $"{debugLogger.CPUTime:00.0}m/s";
                GPUTimeText.text = $"{debugLogger.GPUTime:00.0}m/s";
            }
        }
    }

    /// <summary>
    /// Start calls this once, so the figures change only when it is called again.
    /// </summary>
    public void CalculateSize()
    {
        // The HTTPCache folder under persistent data is summed file by file including subfolders;
        // the other figure is the space held by Unity's default asset bundle cache.
        var httpCacheSize = GetDirectorySize($"{Application.persistentDataPath}/HTTPCache");
        addressablleCacheSizeText.text = $"{Caching.defaultCache.spaceOccupied / 1048576.0f}MB";
        httpCacheSizeText.text = $"{httpCacheSize / 1048576.0f}MB";
    }

    /// <summary>
    /// Returns 0 when the folder does not exist.
    /// </summary>
    private long GetDirectorySize(string path)
    {
        long size = 0;

        DirectoryInfo dirInfo = new DirectoryInfo(path);
        if (dirInfo.Exists)
        {
            foreach (FileInfo fileInfo in dirInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                size += fileInfo.Length;
            }
        }

        return size;
    }

    /// <summary>
    /// Writes one of eight fixed settings, in the same argument order as Awake; any other number
    /// matches no case and leaves the shot data unchanged.
    /// </summary>
    public void SetPreset(int preset)
    {
        switch (preset)
        {
            case 0:
                shotGenerator.SetShotData(65, 13, 0, 2000, 0);
                break;
            case 1:
                shotGenerator.SetShotData(58, 15, 0, 2500, 0);
                break;
            case 2:
                shotGenerator.SetShotData(54, 17, 0, 3500, 0);
                break;
            case 3:
                shotGenerator.SetShotData(50, 19, 0, 4500, 0);
                break;
            case 4:
                shotGenerator.SetShotData(46, 21, 0, 6000, 0);
                break;
            case 5:
                shotGenerator.SetShotData(42, 23, 0, 8000, 0);
                break;
            case 6:
                shotGenerator.SetShotData(38, 25, 0, 10000, 0);
                break;
            case 7:
                shotGenerator.SetShotData(3, 0, 0, 0, 0);
                break;
        }
    }

    /// <summary>
    /// Only X and Z are filled, with the point's y going to Z; the Y field keeps its text, which
    /// GoTo still parses.
    /// </summary>
    public void SetGoTO(Vector2 pos)
    {
        goToInputFieldX.text = pos.x.ToString();
        goToInputFieldZ.text = pos.y.ToString();
    }

    /// <summary>
    /// Shows the panel on each scene init so the wind fields are visible with fresh values.
    /// </summary>
    private void OnInitialized()
    {
        Show();
        // N1 gives one decimal, e.g. 12.34 shows as 12.3.
        windSpeedInputField.text = IVGameData.WindSpeed.ToString("N1");
        windDirectionInputField.text = IVGameData.WindDirection.ToString("N1");
    }

    private void OnShot()
    {
        Hide();
    }

    /// <summary>
    /// The true argument lets the search find the canvas even while it is inactive.
    /// </summary>
    private void OnGraphicMode()
    {
        Transform parent = FindObjectOfType<IVMainCanvas>(true).transform;
        this.transform.SetParent(parent);
        // SetParent keeps world scale by default, so the local scale is reset to one before the
        // panel is placed at x = -400 and slid out.
        this.transform.localScale = Vector3.one;
        this.transform.localPosition = new Vector3(-400, 0, 0);
        Hide();
    }

    /// <summary>
    /// Same steps as OnGraphicMode but onto the camera canvas; ScoreBoard calls it when opening the
    /// board.
    /// </summary>
    private void OnDataMode()
    {
        Transform parent = FindObjectOfType<IVCameraCanvas>(true).transform;
        this.transform.SetParent(parent);
        this.transform.localScale = Vector3.one;
        this.transform.localPosition = new Vector3(-400, 0, 0);
        Hide();
    }

    /// <summary>
    /// Any arrow scale other than one counts as hidden and leads to Show.
    /// </summary>
    public void Toggle()
    {
        if (_toggleButtonArrowImage.transform.localScale != Vector3.one)
        {
            // 보여줌
            Show();
        }
        else
        {
            // 숨김
            Hide();
        }

    }

    public void Show()
    {
        // An inactive object cannot start coroutines, so nothing happens then, and the arrow keeps
        // its old scale.
        if (!gameObject.activeInHierarchy)
            return;

        // Stopping the running slide first keeps two coroutines from both writing
        // anchoredPosition.
        if (_showHideCoroutine != null)
            StopCoroutine(_showHideCoroutine);
        _showHideCoroutine = StartCoroutine(ShowHideCoroutine(true));
        _toggleButtonArrowImage.transform.localScale = Vector3.one;
    }

    public void Hide()
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (_showHideCoroutine != null)
            StopCoroutine(_showHideCoroutine);
        _showHideCoroutine = StartCoroutine(ShowHideCoroutine(false));
        // This mirrored scale is what Toggle later reads as hidden.
        _toggleButtonArrowImage.transform.localScale = new Vector3(-1, 1, 1);
    }

    /// <summary>
    /// Drops the current player's ball at a random fairway or edge spot near the cup through
    /// GoToCoroutine; the panel is hidden before the search, so it stays hidden even if no spot is
    /// found.
    /// </summary>
    public void Green()
    {
        Vector3 ballPos;

        Hide();

        var maskType = 0;
        var distance = 0.0f;

        // Retries random points within 10 units of the cup until one lands on fairway or edge more
        // than 1.2 units from the cup; after 1000 misses the ball stays where it is.
        var tries = 0;
        while(true)
        {
            // Pre-increment means exactly 1000 points are tried before giving up.
            if (++tries > 1000) return;
            // Offsets are drawn in a 20 by 20 square, so a corner point can lie about 14.1 units
            // from the cup.
            float deltaX = UnityEngine.Random.Range(-10.0f, 10.0f);
            float deltaZ = UnityEngine.Random.Range(-10.0f, 10.0f);
            ballPos = new Vector3(IVGameData.HolecupPosition.x + deltaX, IVGameData.HolecupPosition.y, IVGameData.HolecupPosition.z + deltaZ);

            // If GetFieldMask reports a height through the callback, ballPos.y becomes that height
            // plus 0.215 before the distance check, so the 1.2 limit is measured in 3D.
            maskType = (int)IVFieldChecker.GetFieldMask(ballPos, (h) => { ballPos.y = h + 0.215f; });
            distance = Vector3.Distance(ballPos, IVGameData.HolecupPosition);

            if ((maskType == (int)IVFieldChecker.MaskType.MT_FAIRWAY || maskType == (int)IVFieldChecker.MaskType.MT_EDGE) && distance > 1.2f)
                break;
        }

        StartCoroutine(GoToCoroutine(ballPos));
    }

    /// <summary>
    /// Does nothing, not even hiding, when there is no player controller or its playerInfo is null;
    /// otherwise every playing player is marked holeEnd before BallStop and ShotDone are raised.
    /// </summary>
    public void Next()
    {
        var players = FindObjectOfType<IVPlayerController>()?.playerInfo;
        if (players == null)
            return;

        Hide();

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].isPlaying)
            {
                players[i].holeEnd = true;
            }
        }

        IVGameEvent.RaiseEvent(IVGameEventEnum.BallStop);
        IVGameEvent.RaiseEvent(IVGameEventEnum.ShotDone);
    }

    public void ToHole()
    {
        var cmd = this.toHoleInputField.text;

        try
        {
            int holeNum = int.Parse(cmd);
            // 1 and values above 18 are ignored; text that is not an integer throws and is
            // swallowed, leaving everything unchanged.
            if (holeNum >= 2 && holeNum <= 18)
            {
                // Stores two below the entered hole, e.g. 5 becomes 3, before Next ends the
                // current hole.
                IVGolfCourseManager.Instance.HoleNum = holeNum - 2;
                Next();
            }
        }
        catch
        {
            // Exception
        }
    }

    /// <summary>
    /// Each call flips between open and closed: opening shows the board, raises ModalPopupOpend and
    /// moves the panel to the camera canvas; closing reverses all three.
    /// </summary>
    public void ScoreBoard()
    {
        if (_scoreboardMode == false)
        {
            _scoreboardMode = true;
            // An IVScoreBoard must exist in the scene, active or not, or this lookup yields null
            // and the call throws.
            FindAnyObjectByType<IVScoreBoard>(FindObjectsInactive.Include).gameObject.SetActive(true);
            IVGameEvent.RaiseEvent(IVGameEventEnum.ModalPopupOpend);
            OnDataMode();
        }
        else
        {
            _scoreboardMode = false;
            FindAnyObjectByType<IVScoreBoard>(FindObjectsInactive.Include).gameObject.SetActive(false);
            IVGameEvent.RaiseEvent(IVGameEventEnum.ModalPopupClosed);
            OnGraphicMode();
        }
    }

    public void GameEnd()
    {
        // Uses the same path as ToHole, with 17 as the hole index.
        IVGolfCourseManager.Instance.HoleNum = 17;
        // Next hides only when a player controller exists, so the Hide after it covers the other
        // case.
        Next();
        this.Hide();
    }

    public void GoTo()
    {
        try
        {
            // Any empty or non-numeric field throws here and is swallowed, so nothing moves.
            var x = float.Parse(goToInputFieldX.text);
            var y = float.Parse(goToInputFieldY.text);
            var z = float.Parse(goToInputFieldZ.text);
            // The entered height is raised by RayHeight; this raised point is used both for the
            // field checks and as the ball's new position.
            Vector3 ballPos = new Vector3(x, y + IVGlobalConstants.RayHeight, z);

            // Points where IsOB or IsHazard is true, or the mask is MT_NONE, are rejected; Hide
            // runs only after they pass, so a rejected point leaves the panel open.
            if (IVFieldChecker.IsOB(ballPos) ||
                IVFieldChecker.IsHazard(ballPos) ||
                IVFieldChecker.GetFieldMask(ballPos) == IVFieldChecker.MaskType.MT_NONE)
                return;

            Hide();
            StartCoroutine(GoToCoroutine(ballPos));
        }
        catch
        {
            // Exception
        }
    }

    public void RandomShot()
    {
        try
        {
            // A non-integer count is swallowed; zero or a negative count starts a coroutine that
            // ends at once.
            var endCount = int.Parse(randomShotInputField.text);
            StartCoroutine(RandomShotCoroutine(endCount));
        }
        catch
        {
            // Exception
        }
    }

    /// <summary>
    /// Flips the enabled state of a renderer held in a private static field of IVFieldChecker; a
    /// value that is not a Renderer, including null, changes nothing.
    /// </summary>
    public void DrawOnemesh()
    {
        // GetField returns null if no static non-public field has this exact name, and GetValue on
        // it would throw.
        var objValue = typeof(IVFieldChecker).GetField("renderer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        if (objValue is Renderer == false)
            return;

        var renderer = objValue as Renderer;
        renderer.enabled = !renderer.enabled;
    }

    /// <summary>
    /// Adds add to the current player's count, then clamps it to 0 through par * 2 - 1; with par 4
    /// the count stays between 0 and 7.
    /// </summary>
    public void ShotCount(int add)
    {
        if (IVGameData.CurrentPlayer != null)
        {
            IVGameData.CurrentPlayer.shotCount += add;
            if (IVGameData.CurrentPlayer.shotCount < 0)
                IVGameData.CurrentPlayer.shotCount = 0;
            else if (IVGameData.CurrentPlayer.shotCount >= IVGolfCourseManager.Instance.CurrentHolePar * 2)
            {
                IVGameData.CurrentPlayer.shotCount = IVGolfCourseManager.Instance.CurrentHolePar * 2 - 1;
            }
        }
    }

    /// <summary>
    /// With a player controller present its UseMulligan runs; otherwise only the Mulligan event is
    /// raised.
    /// </summary>
    public void Undo()
    {
        if (FindObjectOfType<IVPlayerController>() != null)
        {
            FindObjectOfType<IVPlayerController>().UseMulligan();
        }
        else
        {
            IVGameEvent.RaiseEvent(IVGameEventEnum.Mulligan);
        }

        Hide();
        // The mulligan counter rises in both cases, after the panel starts hiding.
        if (IVGameData.CurrentPlayer != null) IVGameData.CurrentPlayer.mulligan++;
    }

    public void ClearPlayerPrefab()
    {
        // Deletes every PlayerPrefs key saved by the application, not only ones this panel uses.
        PlayerPrefs.DeleteAll();
    }

    public void GenerateShotLogs()
    {
        Hide();
        // An IVShotLogger must exist in the scene; the log line runs after MakeTestShotLogs
        // returns.
        FindObjectOfType<IVShotLogger>().MakeTestShotLogs();
        Debug.Log("Generating shot logs done.");
    }

    private IEnumerator ShowHideCoroutine(bool isShow)
    {
        // Hiding slides left by the panel's own width, e.g. width 400 gives target x = -400;
        // showing returns to x = 0, and y is 0 in both.
        Vector2 target = isShow ? Vector2.zero : new Vector2(-_rectTransform.rect.width, 0);
        var currentVelocity = Vector2.zero;

        // Only x is tested: the loop stops once x is within 0.1 of the target, with SmoothDamp
        // using a 0.2 s smoothing time.
        while(Mathf.Abs(_rectTransform.anchoredPosition.x - target.x) >= 0.1f)
        {
            _rectTransform.anchoredPosition = Vector2.SmoothDamp(_rectTransform.anchoredPosition, target, ref currentVelocity, 0.2f);
            yield return null;
        }

        // Snaps to the exact target, which also settles y.
        _rectTransform.anchoredPosition = target;
    }

    private IEnumerator GoToCoroutine(Vector3 ballPos)
    {
        // Needs a current player with a ball; the ball, its stop position and the shot result's
        // stop position all become ballPos, and the player aims at the cup as a non-tee playing
        // shot.
        IVGameData.CurrentPlayer.ball.gameObject.SetActive(true);
        IVGameData.CurrentPlayer.ball.transform.position = ballPos;
        IVGameData.CurrentPlayer.stopBallPos = ballPos;
        IVGameData.ShotResult.StopPosition = ballPos;
        IVGameData.CurrentPlayer.targetPos = IVGameData.HolecupPosition;
        IVGameData.CurrentPlayer.isTeeShot = false;
        IVGameData.CurrentPlayer.isPlaying = true;

        // Two fixed-update waits let physics steps run with the ball at its new place before
        // BallStop and ShotDone are raised.
        yield return IVYieldInstructionCache.WaitForFixedUpdate;
        yield return IVYieldInstructionCache.WaitForFixedUpdate;

        IVGameEvent.RaiseEvent(IVGameEventEnum.BallStop);
        IVGameEvent.RaiseEvent(IVGameEventEnum.ShotDone);
    }

    private IEnumerator RandomShotCoroutine(int count)
    {
        // Each shot waits 1 s, then until ShotReady, then 1 s more, so a series of 3 takes at
        // least 6 seconds plus each wait for ShotReady.
        for (int i = 0; i < count; i++)
        {
            shotGenerator.RandomShot();
            yield return IVYieldInstructionCache.WaitForSeconds(1.0f);
            yield return new WaitUntil(() => shotGenerator.ShotReady);
            yield return IVYieldInstructionCache.WaitForSeconds(1.0f);
        }
    }
}
