// Stand-in for Unity's UI module (UnityEngine.UI): the widgets hold their values; Slider and
// Dropdown fire onValueChanged when set to another value.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
        public float fillAmount = 1;
    }

    public class Button : Behaviour { }

    public class Slider : Behaviour
    {
        float current;
        public Action<float> onValueChanged;

        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                if (value == current) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class Dropdown : Behaviour
    {
        int current;
        public Action<int> onValueChanged;

        public int value
        {
            get => current;
            set
            {
                // There is no clamp to the option list here, unlike Unity's Dropdown, which keeps
                // value within its options.
                if (value == current) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        float position;

        public float horizontalNormalizedPosition
        {
            get => position;
            set => position = Mathf.Clamp(value, 0, 1);
        }
    }
}
