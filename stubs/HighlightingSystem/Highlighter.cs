// Stand-in for the Highlighting System asset's Highlighter component: it holds the settings the scripts give it
// and draws nothing (there is no renderer here).
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool constant;
        public Color constantColor;
        public bool tween;
        public float tweenDuration;
        public Gradient tweenGradient = new Gradient();
    }
}
