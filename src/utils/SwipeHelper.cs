using System;
using UnityEngine;

namespace utils {
    /// <summary>
    /// Reads the mouse: a press inside the world area starts a swipe, reported while held with the
    /// drag in screen pixels and once more on release with its direction.
    /// </summary>
    internal class SwipeHelper : MonoBehaviour {
        private const float THRESHOLD = 40f;

        [Flags]
        internal enum DIR {
            Null = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8
        }

        internal enum STATE {
            Swiping,
            End
        }

        /// <summary>
        /// Only the directions set here are reported; the others end as Null.
        /// </summary>
        public DIR lockedDirs = DIR.Left | DIR.Right | DIR.Top | DIR.Bottom;

        private Action<DIR, STATE, Vector2> _callback;
        private float _animTime;
        private Rect _worldArea;
        private bool _swiping;
        private Vector2 _startPos;
        private float _lockedUntil;

        internal SwipeHelper Init(Action<DIR, STATE, Vector2> callback, float animTime, Rect worldArea) {
            _callback = callback;
            _animTime = animTime;
            _worldArea = worldArea;
            return this;
        }

        private void OnDisable() {
            _swiping = false;
        }

        private void Update() {
            if(_callback == null) {
                return;
            }
            if(!_swiping && Input.GetMouseButtonDown(0) && Time.time >= _lockedUntil) {
                _swiping = _worldArea.Contains(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                _startPos = Input.mousePosition;
            }
            if(!_swiping) {
                return;
            }
            Vector2 diff = (Vector2)Input.mousePosition - _startPos;
            if(Input.GetMouseButton(0)) {
                _callback(GetDir(diff), STATE.Swiping, diff);
            } else {
                _swiping = false;
                // The next swipe waits for the move animation to end.
                _lockedUntil = Time.time + _animTime;
                _callback(GetDir(diff), STATE.End, diff);
            }
        }

        /// <summary>
        /// The direction of the longer axis (Top is up the screen), or Null below the threshold or
        /// when that direction is not let through.
        /// </summary>
        private DIR GetDir(Vector2 diff) {
            DIR dir;
            if(Mathf.Abs(diff.x) >= Mathf.Abs(diff.y)) {
                dir = diff.x < 0 ? DIR.Left : DIR.Right;
            } else {
                dir = diff.y > 0 ? DIR.Top : DIR.Bottom;
            }
            if(Mathf.Max(Mathf.Abs(diff.x), Mathf.Abs(diff.y)) < THRESHOLD || (lockedDirs & dir) == 0) {
                return DIR.Null;
            }
            return dir;
        }
    }
}
