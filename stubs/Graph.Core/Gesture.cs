// Stand-in for the maker's framework (MelviRix.Graph.Core): the touch gestures that the host
// hands to the mouse methods, written from the calls that src/ makes.
using System.Drawing;

namespace MelviRix.Graph.Core
{
    public class Gesture
    {
    }

    public class TapGesture : Gesture
    {
    }

    public class PinchGesture : Gesture
    {
        /// <summary>Scale since the pinch began; 1 is unchanged.</summary>
        public float Scale { get; set; } = 1f;
        /// <summary>Positive while the fingers spread, negative while they close.</summary>
        public float Velocity { get; set; }
    }

    public class PanGesture : Gesture
    {
        /// <summary>Movement in pixels since the last report.</summary>
        public Point Translation { get; set; }
    }
}
