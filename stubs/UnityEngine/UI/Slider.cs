// Stand-in for UnityEngine.UI.Slider (Unity UI package).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get => _minValue;
            set { _minValue = value; Set(_value); }
        }

        public float maxValue
        {
            get => _maxValue;
            set { _maxValue = value; Set(_value); }
        }

        public virtual float value
        {
            get => _value;
            set => Set(value);
        }

        // As Unity: clamped to [minValue, maxValue]; onValueChanged only when the value really changes.
        private void Set(float input)
        {
            float v = input < _minValue ? _minValue : input > _maxValue ? _maxValue : input;
            if (_value == v) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }
}
