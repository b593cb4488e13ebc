using System;
using System.Collections;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using ui;

namespace utils {
    internal static class Utils {
        /// <summary>
        /// Runs the coroutines that have no owner; it lives for the whole game.
        /// </summary>
        private class Runner : MonoBehaviour {
        }

        private static Runner _runner;

        private static MonoBehaviour GetOwner(MonoBehaviour owner) {
            if((object)owner != null) {
                return owner;
            }
            // Made again after everything is destroyed (a destroyed runner compares equal to null).
            if(!_runner) {
                GameObject go = new GameObject("UtilsRunner");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            return _runner;
        }

        internal static Coroutine WaitAndRun(float seconds, UnityAction action, MonoBehaviour owner = null) {
            return GetOwner(owner).StartCoroutine(Run(new WaitForSeconds(seconds), action));
        }

        internal static Coroutine WaitFrameEndAndRun(UnityAction action, MonoBehaviour owner = null) {
            return GetOwner(owner).StartCoroutine(Run(new WaitForEndOfFrame(), action));
        }

        /// <summary>
        /// Polls the task once a frame, so the action runs on the frame thread.
        /// </summary>
        internal static void WhenCompleted(Task task, UnityAction action) {
            WaitAndRun(0, () => {
                if(task.IsCompleted) {
                    action();
                } else {
                    WhenCompleted(task, action);
                }
            });
        }

        private static IEnumerator Run(object wait, UnityAction action) {
            yield return wait;
            action();
        }

        /// <summary>
        /// Calls back once with the finished request, or with null when it failed, passed the
        /// timeout, or the game is offline (a forced call goes out anyway).
        /// </summary>
        internal static void WWWCall(string url, Action<WWW> callback, WWWForm form = null, bool force = false, int timeout = 10) {
            if(!force && !Main.hasInternet) {
                callback(null);
                return;
            }
            GetOwner(null).StartCoroutine(Call(url, callback, form, timeout));
        }

        private static IEnumerator Call(string url, Action<WWW> callback, WWWForm form, int timeout) {
            WWW www = form == null ? new WWW(url) : new WWW(url, form);
            // Wall clock, since frames may run faster than real time.
            float end = Time.realtimeSinceStartup + timeout;
            while(!www.isDone && Time.realtimeSinceStartup < end) {
                yield return null;
            }
            if(www.isDone && string.IsNullOrEmpty(www.error)) {
                callback(www);
            } else {
                www.Dispose();
                callback(null);
            }
        }

        /// <summary>
        /// The anchoredPosition of the point in a full-canvas parent anchored at its centre.
        /// </summary>
        internal static Vector2 WorldToCanvasPoint(Vector2 world) {
            Vector2 screen = Camera.main.WorldToScreenPoint(world);
            Vector2 canvas = ((RectTransform)UIManager.me.transform).sizeDelta;
            return new Vector2((screen.x / Screen.width - .5f) * canvas.x, (screen.y / Screen.height - .5f) * canvas.y);
        }

        internal static Rect RectTransformToWorldRect(RectTransform rectTransform) {
            Vector2 pos = rectTransform.position;
            Vector2 scale = rectTransform.lossyScale;
            Rect rect = rectTransform.rect;
            return new Rect(pos.x + rect.x * scale.x, pos.y + rect.y * scale.y, rect.width * scale.x, rect.height * scale.y);
        }

        internal static DateTime FromUnixTime(double seconds) {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
        }

        internal static void FlagSet<T>(ref T flags, T flag, bool on) where T : Enum {
            long value = Convert.ToInt64(flags), bits = Convert.ToInt64(flag);
            flags = (T)Enum.ToObject(typeof(T), on ? value | bits : value & ~bits);
        }

        internal static string FormatThousands(this int value) {
            return value.ToString("#,##0", CultureInfo.InvariantCulture);
        }

        internal static bool Compare(this Color color, Color other) {
            return color == other;
        }
    }
}
