// Stand-in for Unity's UnityEngine.UI widgets: their state, with no drawing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class Slider : Behaviour
    {
        [SerializeField]
        private float current;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>
        /// Kept in [0, 1]; a new value invokes onValueChanged.
        /// </summary>
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Lerp(0, 1, value);
                if (v == current)
                    return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Button : Behaviour
    {
        // For the host, which wires the scene's buttons as Unity's inspector does.
        public UnityEvent onClick = new UnityEvent();
    }
}
