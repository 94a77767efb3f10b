// Stand-in for TouchScript: the touch manager's began/ended events, raised by the start's touch command.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
    public interface ITouchManager
    {
        event EventHandler<TouchEventArgs> TouchesBegan;
        event EventHandler<TouchEventArgs> TouchesEnded;
    }

    public sealed class TouchPoint
    {
        public Vector2 Position { get; private set; }
        public TouchPoint(Vector2 position) { Position = position; }
    }

    public class TouchEventArgs : EventArgs
    {
        public IList<TouchPoint> Touches { get; private set; }
        public TouchEventArgs(IList<TouchPoint> touches) { Touches = touches; }
    }

    public sealed class TouchManager : ITouchManager
    {
        static readonly TouchManager instance = new TouchManager();

        public static ITouchManager Instance { get { return instance; } }

        public event EventHandler<TouchEventArgs> TouchesBegan;
        public event EventHandler<TouchEventArgs> TouchesEnded;

        // Not TouchScript API: the start's touch command, screen positions where the touch begins and ends.
        public static void PlayerTouch(Vector2 begin, Vector2 end)
        {
            EventHandler<TouchEventArgs> began = instance.TouchesBegan;
            if (began != null) began(instance, new TouchEventArgs(new[] { new TouchPoint(begin) }));
            EventHandler<TouchEventArgs> ended = instance.TouchesEnded;
            if (ended != null) ended(instance, new TouchEventArgs(new[] { new TouchPoint(end) }));
        }

        // Not TouchScript API: drops every handler (Player.Reset, between tests).
        public static void PlayerReset()
        {
            instance.TouchesBegan = null;
            instance.TouchesEnded = null;
        }
    }
}
