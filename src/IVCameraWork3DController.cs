/*
 * Cycles a label through "Random" and then each flight move type, and on each change applies the
 * matching random or fixed mode to the first camera-work component found in the scene.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVCameraWork3DController : MonoBehaviour
{
    [SerializeField] private TMP_Text _modeText;


    private string[] _modeContents;
    private int _modeIndex;
    private IVCameraWork3D _cameraWork;

    private void Awake()
    {
        // Max serves as the count of move types; slot 0 holds "Random", so the type with value i
        // sits at index i + 1.
        int count = (int)IVCameraWork3D.CameraFlightMoveType.Max;
        _modeContents = new string[count + 1];
        _modeContents[0] = "Random";
        for (int i = 0; i < count; i++)
        {
            _modeContents[i + 1] = ((IVCameraWork3D.CameraFlightMoveType)i).ToString();
        }      
        
        SetMode(0);
    }

    public void ChangeMode()
    {
        if (_cameraWork == null)
        {
            _cameraWork = FindAnyObjectByType<IVCameraWork3D>();
        }

        if (_cameraWork == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // 다음 모드로 변경
        SetMode(_modeIndex + 1);

        // 모드에 따라서 랜덤 또는 고정재생 설정
        if (_modeIndex == 0)
        {
            _cameraWork.RandomMode = true;
        }
        else
        {
            _cameraWork.RandomMode = false;
            _cameraWork.FixedFlightMoveType = (IVCameraWork3D.CameraFlightMoveType)(_modeIndex - 1);
        }
    }

    private void SetMode(int modeIndex)
    {
        // Wraps back to Random: with three move types the length is 4, so index 4 becomes 0.
        _modeIndex = modeIndex % _modeContents.Length;
        _modeText.text = _modeContents[_modeIndex];
    }
}
