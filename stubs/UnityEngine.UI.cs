// Stand-in for Unity's UI components (UnityEngine.UI): they keep the values that the game sets, and
// nothing is drawn.
using System;

namespace UnityEngine.UI {

    public class Text: Component {
        public string text = "";
    }

    public class Image: Component {
        public Color color = Color.white;
    }

    public class Slider: Component {
        float kept;
        public float minValue = 0, maxValue = 1;

        // Kept within minValue..maxValue, as Unity's slider does
        public float value { get => kept; set => kept = Math.Clamp(value, minValue, maxValue); }
    }
}
