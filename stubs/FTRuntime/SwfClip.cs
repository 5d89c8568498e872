// Stand-in for Flash Tools' SwfClip and SwfClipController: a clip of frameCount frames that its
// controller plays on the player loop, one frame per Update, raising the clip's and
// controller's events.
using System;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClip : MonoBehaviour
    {
        public int frameCount = 10;
        public int sortingOrder;
        public Color tint = Color.white;
        [SerializeField] int _currentFrame;

        public event Action<SwfClip> OnChangeCurrentFrameEvent;

        public int currentFrame
        {
            get => _currentFrame;
            set
            {
                _currentFrame = Mathf.Clamp(value, 0, frameCount - 1);
                OnChangeCurrentFrameEvent?.Invoke(this);
            }
        }
    }

    [RequireComponent(typeof(SwfClip))]
    public class SwfClipController : MonoBehaviour
    {
        [SerializeField] bool _isPlaying;

        public event Action<SwfClipController> OnRewindPlayingEvent;

        public bool isPlaying => _isPlaying;
        SwfClip clip => GetComponent<SwfClip>();

        public void Play(bool rewind)
        {
            if (rewind) clip.currentFrame = 0;
            _isPlaying = true;
        }

        public void Stop(bool rewind = false)
        {
            _isPlaying = false;
            if (rewind) clip.currentFrame = 0;
        }

        public void GotoAndPlay(int frame)
        {
            clip.currentFrame = frame;
            Play(false);
        }

        /// <summary>Shows the next frame; past the last one it stops and raises OnRewindPlayingEvent.</summary>
        void Update()
        {
            if (!_isPlaying) return;
            if (clip.currentFrame < clip.frameCount - 1) clip.currentFrame++;
            else
            {
                Stop();
                OnRewindPlayingEvent?.Invoke(this);
            }
        }
    }
}
