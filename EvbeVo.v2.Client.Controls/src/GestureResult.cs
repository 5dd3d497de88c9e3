using System;

namespace EvbeVo.v2.Client.Controls
{
    /// <summary>
    /// The gestures a GesturesContentView can report.
    /// </summary>
    public enum GestureType
    {
        Tap,
        Hold,
        SwipeLeft,
        SwipeRight
    }

    /// <summary>
    /// What a GesturesContentView recognized; passed with its GestureRecognized event.
    /// </summary>
    public class GestureResult : EventArgs
    {
        public GestureType GestureType { get; set; }
    }
}
