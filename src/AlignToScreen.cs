/*
 * Sizes and places this object for the device screen, once at Start or on every enable as
 * _WhenToAlign selects. Align estimates the physical diagonal to pick a scale, moves the object to
 * a screen fraction seen through _ReferenceCamera, then raises EventEndAlignToScreen.
 */
using System;
using UnityEngine;

public class AlignToScreen : MonoBehaviour
{
    public enum EMonoMessages
    {
        START,
        ON_ENABLED
    }
    public float _SmallScreenSize = 4;
    public float _MediumScreenSize = 6.5f;
    public float _MediumScreenScale = 1;
    public float _LargeScreenScale = 1;
    public Camera _ReferenceCamera;
    public Vector3 _Coordinates;
    public EMonoMessages _WhenToAlign;

    float _ScreenInches = 4;

    void Start ()
    {
        if (_WhenToAlign == EMonoMessages.START)
        {
            Align();
        }
	}
    void OnEnable ()
    {
        if (_WhenToAlign == EMonoMessages.ON_ENABLED)
        {
            Align();
        }
    }
    public event Action EventEndAlignToScreen;
    void Align()
    {
        if(Screen.dpi!=0)
        {
            // Diagonal pixels over dpi gives inches: 1920x1080 at 440 dpi is about 2203/440 = 5.0,
            // between 4 and 6.5, so the medium scale applies; 4 inches or less leaves the scale
            // untouched.
            _ScreenInches =
            Mathf.Sqrt(
                Mathf.Pow(Screen.width, 2) +
                Mathf.Pow(Screen.height, 2)
           ) / Screen.dpi;
            
            if (_ScreenInches > _MediumScreenSize)
            {
                transform.localScale = Vector3.one * _LargeScreenScale;
            }
            else if (_ScreenInches > _SmallScreenSize)
            {
                transform.localScale = Vector3.one * _MediumScreenScale;
            }
        }
        

        if (_ReferenceCamera != null)
            transform.position = _ReferenceCamera.ScreenToWorldPoint(
                new Vector3(_Coordinates.x * Screen.width, _Coordinates.y * Screen.height, _Coordinates.z));

        if (EventEndAlignToScreen != null)
            EventEndAlignToScreen();
    }
}
