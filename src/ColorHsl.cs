/*
 * Holds a color as integer hue degrees plus saturation, lightness and alpha in 0..1. It converts
 * from and to Unity Color with the usual HSL formulas. Property setters clamp their values, while
 * the constructors store them unchecked.
 */
using UnityEngine;
using UnityEngine.UI;

    public class ColorHsl {

        public ColorHsl() {
            _h = 0;
            _s = _l = 0;
            _a = 1;
        }

        public ColorHsl(int _h, float _s, float _l) {
            this._h = _h;
            this._s = _s;
            this._l = _l;
            this._a = 1f;
        }

        public ColorHsl(int _h, float _s, float _l, float _a) : this(_h, _s, _l) {
            this._a = _a;
        }

        public ColorHsl(ColorHsl c) {
            _h = c._h;
            _s = c._s;
            _l = c._l;
            _a = c._a;
        }

        public ColorHsl(Color c) {
            _a = c.a;
            // Channel order does not matter here, since max and min ignore it.
            var l = new float[] { c.r, c.b, c.g };
            var max = Mathf.Max(l);
            var min = Mathf.Min(l);

            var delta = max - min;

            _l = (max + min) / 2;

            var hp = 0f;

            // The hue sector comes from the largest channel, and wrapping negatives keeps hp in
            // 0..6. Pure red (1, 0, 0) gives hp 0, h 0, l 0.5 and s 1.
            if(delta == 0) {
                hp = 0;
            } else if(max == c.r) {
                hp = ((((c.g - c.b) / delta) % 6));
            } else if(max == c.g) {
                hp = (((c.b - c.r) / delta) + 2);
            } else if(max == c.b) {
                hp = (((c.r - c.g) / delta) + 4);
            }

            if(hp < 0)
                hp += 6;

            // The cast to int drops fractional degrees.
            _h = (int)(hp * 60);

            // Gray has delta 0 and gets saturation 0. This also avoids dividing by zero when l is
            // 0 or 1, since both cases have delta 0.
            if(delta == 0)
                _s = 0;
            else
                _s = delta / (1 - Mathf.Abs(2 * _l - 1));
        }

        int _h;
        public int h {
            get {
                return _h;
            }
            set {
                // Hue is clamped to 0..360, not wrapped.
                if(value > 360) value = 360;
                if(value < 0) value = 0;
                _h = value;
            }
        }
        float _s;
        public float s {
            get {
                return _s;
            }
            set {
                if(value > 1) value = 1;
                if(value < 0) value = 0;
                _s = value;
            }
        }
        float _l;
        public float l {
            get {
                return _l;
            }
            set {
                if(value > 1) value = 1;
                if(value < 0) value = 0;
                _l = value;
            }
        }
        float _a;
        public float a {
            get {
                return _a;
            }
            set {
                if(value > 1) value = 1;
                if(value < 0) value = 0;
                _a = value;
            }
        }

        public Color getRGBColor() {
            // C is the chroma, X the middle channel for the sector, and m the lightness offset
            // added to all three. For example, h 120, s 1 and l 0.5 give C 1, X 0, m 0, which is
            // pure green.
            var C = _s * (1 - Mathf.Abs(2 * _l - 1));
            // 360 maps to 0 here, so both clamp ends give the same hue.
            var hp = _h % 360 / 60.0f;
            var X = C * (1 - Mathf.Abs(hp % 2 - 1));

            float rp = 0;
            float gp = 0;
            float bp = 0;

            if(hp < 1) {
                rp = C;
                gp = X;
            } else if(hp < 2) {
                rp = X;
                gp = C;
            } else if(hp < 3) {
                gp = C;
                bp = X;
            } else if(hp < 4) {
                gp = X;
                bp = C;
            } else if(hp < 5) {
                rp = X;
                bp = C;
            } else if(hp < 6) {
                rp = C;
                bp = X;
            }

            var m = _l - 0.5f * C;

            var r = rp + m;
            var g = gp + m;
            var b = bp + m;

            return new Color(r, g, b, _a);
        }

        public override string ToString() {
            return string.Format("HSL({0:F3}, {1:F3}, {2:F3}, {3:F3})", _h, _s, _l, _a);
        }
    }
