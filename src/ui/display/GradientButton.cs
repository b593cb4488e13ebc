/*
 * A Button that owns a copy of a gradient material and cycles its two colors through _colors in a
 * loop. Each fixed step blends both colors toward the next pair. When a blend completes, the color
 * index moves on by one.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace ui.display {
    public class GradientButton : Button {
        [SerializeField]
        private Material _gradientMaterial;
        [SerializeField]
        private Color[] _colors;

        private Material _mat;

        private float _perc;
        private int _cIndex;

        protected override void Awake() {
            // The material is copied, so each button animates independently. _colors needs at
            // least two entries, because this reads indices 0 and 1.
            GetComponent<Image>().material = _mat = Instantiate(_gradientMaterial);
            _mat.SetColor("_Color1", _colors[_cIndex]);
            _mat.SetColor("_Color0", _colors[_cIndex + 1]);
            _mat.SetFloat("_Scale", 0.6f);
            _mat.SetFloat("_Position", 0.55f);
        }

        private void FixedUpdate() {
            // Indices wrap around. With 3 colors and _cIndex 2, next is 0 and nextTwo is 1.
            int next = (_cIndex + 1 >= _colors.Length) ? 0 : _cIndex + 1;
            int nextTwo = (next + 1 >= _colors.Length) ? 0 : next + 1;

            _mat.SetColor("_Color1", Color.Lerp(_colors[_cIndex], _colors[next], _perc));
            _mat.SetColor("_Color0", Color.Lerp(_colors[next], _colors[nextTwo], _perc));

            // _perc gains 0.4 per unit of fixed time, so each blend takes 2.5 of those units
            // before it resets and advances.
            _perc += Time.fixedDeltaTime * 0.4f;
            if(_perc >= 1) {
                _perc = 0;
                _cIndex = (_cIndex + 1 >= _colors.Length) ? 0 : _cIndex + 1;
            }
        }
    }
}
