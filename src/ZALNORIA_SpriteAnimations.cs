/*
 * Plays a flipbook animation by moving the material's texture offset across a grid of _FramesX by
 * _FramesY cells. Clips run in array order, and each repeats a random number of times between its
 * minimum and maximum loops. After the last clip, _EndAnimAction decides whether to loop back,
 * disable the component, or reset and wait for Play. Start sets the texture scale and draws the
 * loop counts; Update then advances one frame per _FrameTime and calls MoveTexture.
 */
using UnityEngine;
using System;

public class ZALNORIA_SpriteAnimations : MonoBehaviour
{
    public enum EAnimEndAction { NOTHING, DISABLE, LOOP }

    [Serializable]
    public class FrameClipData
    {
        public int[] _Frames;

        /// <summary>
        /// Range for how many times the clip repeats, including _MaxLoops; _Loops holds the count
        /// drawn for the current run.
        /// </summary>
        public int _MinLoops = 1;
        public int _MaxLoops = 1;
        [HideInInspector]
        public int _Loops = 1;
        
        public float _FrameTime = 0.1f;
    }
    
    public FrameClipData[] _Clips;

    public int _FramesX = 1;
    public int _FramesY = 1;
    public bool _Autoplay = true;

    public EAnimEndAction _EndAnimAction = EAnimEndAction.LOOP;
   
    float _NextFrameAt = 1f;
    int _CurrentFrame;
    int _CurrentFrameIndex;
    float _ScaleX = 1.0f, _ScaleY = 1.0f;
    int _ClipIndex;
    int _ClipLoop;

    void Start()
    {
        // Only the current clip's frames are checked; if there are none, the component stays idle.
        if (_Clips.Length == 0 || _Clips[_ClipIndex]._Frames.Length == 0)
        {
            Debug.LogWarning("Uzupelnij klatki animacji!");
            return;
        }

        _ScaleX = 1.0f / _FramesX;
        _ScaleY = 1.0f / _FramesY;
        // Each cell covers 1/_FramesX by 1/_FramesY of the texture, e.g. a 4 by 2 grid gives a
        // scale of (0.25, 0.5).
        renderer.material.mainTextureScale = new Vector2(_ScaleX, _ScaleY);
        _NextFrameAt = Time.time + _Clips[_ClipIndex]._FrameTime;
        _CurrentFrame = _Clips[_ClipIndex]._Frames[0];

        for (int i = 0; i < _Clips.Length; ++i)
        {
            // Integer Random.Range excludes its upper bound, hence the + 1, so _MaxLoops itself
            // can be drawn.
            _Clips[i]._Loops = UnityEngine.Random.Range(_Clips[i]._MinLoops, _Clips[i]._MaxLoops + 1);
        }
    }

    void Update()
    {
        if (_Autoplay)
        {
            if (_Clips.Length == 0 || _Clips[_ClipIndex]._Frames.Length == 0)
                return;

            if (Time.time > _NextFrameAt)
            {
                // A loop is counted when the index reaches the clip's last frame, not when it
                // wraps. Example: 3 frames with _Loops 1 show indexes 0, 1, 2, and the next tick
                // moves on to the next clip.
                if (_ClipLoop < _Clips[_ClipIndex]._Loops)
                {
                    _CurrentFrameIndex++;

                    if (_CurrentFrameIndex % _Clips[_ClipIndex]._Frames.Length == _Clips[_ClipIndex]._Frames.Length - 1)
                    {
                        _ClipLoop++;
                    }

                    _CurrentFrameIndex %= _Clips[_ClipIndex]._Frames.Length;  

                }
                else
                {
                    _ClipLoop = 0;
                    // Draws a fresh loop count for the clip being left, ready for its next turn.
                    _Clips[_ClipIndex]._Loops = UnityEngine.Random.Range(_Clips[_ClipIndex]._MinLoops, _Clips[_ClipIndex]._MaxLoops + 1);
                    _ClipIndex++;
                    _CurrentFrameIndex = 0;

                    if (_ClipIndex >= _Clips.Length)
                    {
                        switch (_EndAnimAction)
                        {
                            case EAnimEndAction.NOTHING:
                                // Reset also turns _Autoplay off, so the animation halts on the
                                // first clip's first frame until Play is called.
                                Reset();
                                break;
                            case EAnimEndAction.DISABLE:
                                // Keeps the index on the last clip, so the lines below still find
                                // a valid clip and show its first frame; disabling then stops
                                // Update.
                                _ClipIndex = _Clips.Length - 1;
                                enabled = false;
                                break;       
                            case EAnimEndAction.LOOP:
                                _ClipIndex = 0;
                                _CurrentFrameIndex = 0;
                                _Clips[_ClipIndex]._Loops = UnityEngine.Random.Range(_Clips[_ClipIndex]._MinLoops, _Clips[_ClipIndex]._MaxLoops + 1);
                                break;
                        }
                    }
                }
                
                _CurrentFrame = _Clips[_ClipIndex]._Frames[_CurrentFrameIndex];
                _NextFrameAt = Time.time + _Clips[_ClipIndex]._FrameTime;
                MoveTexture();
            }   
        }     
    }

    void MoveTexture()
    {
        // Frames are numbered row by row along increasing v. Example: on a 4 by 2 grid, frame 6 is
        // column 2, row 1, giving the offset (0.5, 0.5).
        float x = (_CurrentFrame % _FramesX) * _ScaleX;
        float y = (_CurrentFrame / _FramesX) * _ScaleY;

        renderer.material.mainTextureOffset = new Vector2(x, y);
    }

    public void Play()
    {
        _Autoplay = true;
    }

    /// <summary>
    /// Rewinds to the first clip and its first frame; pass true to keep playing. Loop counts that
    /// were already drawn are kept.
    /// </summary>
    public void Reset(bool play = false)
    {
        _Autoplay = play;
        _CurrentFrameIndex = 0;
        _ClipIndex = 0;
        _ClipLoop = 0;
        _NextFrameAt = Time.time + _Clips[_ClipIndex]._FrameTime;
        _CurrentFrame = _Clips[_ClipIndex]._Frames[0];
    }
}
