using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Finger gestures on the screen for the game camera's CameraHelper: the fingers go down, move
    /// over a few frames and lift, one touch phase a frame, as Unity reports touches.
    /// </summary>
    public static class Touches
    {
        const int MoveFrames = 5;
        const float PinchStart = 100f;
        const float PinchClosest = 20f;

        static Vector2 Centre
        {
            get { return new Vector2(Screen.width / 2f, Screen.height / 2f); }
        }

        /// <summary>
        /// One finger down in the screen centre, moved by (dx, dy) pixels and lifted.
        /// </summary>
        public static void Pan(Session session, float dx, float dy)
        {
            Play(session, new[] { Centre }, new[] { Centre + new Vector2(dx, dy) });
        }

        /// <summary>
        /// Two fingers down 100 px apart around the centre (wider when closing by more, so they stay
        /// 20 px apart at the end), spread apart by distance pixels (negative closes) and lifted.
        /// </summary>
        public static void Pinch(Session session, float distance)
        {
            var start = Math.Max(PinchStart, PinchClosest - distance);
            var from = new Vector2(start / 2, 0);
            var to = new Vector2((start + distance) / 2, 0);
            Play(session, new[] { Centre - from, Centre + from }, new[] { Centre - to, Centre + to });
        }

        static void Play(Session session, Vector2[] from, Vector2[] to)
        {
            Step(session, from, TouchPhase.Began);
            for (int frame = 1; frame <= MoveFrames; frame++)
                Step(session, from.Select((f, i) => Vector2.Lerp(f, to[i], (float)frame / MoveFrames)).ToArray(), TouchPhase.Moved);
            Step(session, to, TouchPhase.Ended);
            Input.SetTouches();
        }

        static void Step(Session session, Vector2[] positions, TouchPhase phase)
        {
            Input.SetTouches(positions.Select((p, i) => new Touch { fingerId = i, position = p, phase = phase }).ToArray());
            session.Run(Session.FrameTime);
        }
    }
}
