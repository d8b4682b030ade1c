/*
 * Style length values. Unit pairs a number with a unit kind and can be built from a float, a
 * helper, a wrapper struct or text. StyleRect holds four edges with one unit and interpolates
 * them. Parse accepts "auto" and values suffixed "px", "%" or "sh", tried in that order.
 */
using LanteTra.Develop;
using System;
using UnityEngine;

namespace LanteTra.UI
{

    public struct Unit
    {
        public float value;
        public SUnit type;

        public static Unit zero;
        /// <summary>
        /// Read each time a Unit is made from a bare float, so changing it affects only Units
        /// created afterwards.
        /// </summary>
        public static SUnit defaultUnit;

        static Unit()
        {
            // This runs before any static member is touched, while defaultUnit still holds the
            // enum's default. zero therefore keeps that type even after defaultUnit is changed.
            zero = new Unit(0);
        }

        public Unit(float v)
        {
            this.value = v;
            this.type = defaultUnit;
        }

        public Unit(float v, SUnit t)
        {
            this.value = v;
            this.type = t;
        }

        public static Unit SH(float screenHeight)
        {
            return new Unit(screenHeight, SUnit.screenHeight);
        }

        public static Unit screenHeight(float value)
        {
            return new Unit(value, SUnit.screenHeight);
        }

        public static implicit operator Unit(float v)
        {
            return new Unit(v);
        }

        /// <summary>
        /// The arithmetic operators change only the value and keep the unit. For example, 10 px × 2
        /// gives 20 px.
        /// </summary>
        public static Unit operator *(Unit a, float k)
        {
            Unit b = a;
            b.value *= k;
            return b;
        }

        public static Unit operator +(Unit a, float k)
        {
            Unit b = a;
            b.value += k;
            return b;
        }

        public static Unit Parse(string str)
        {
            float v = 0f;
            SUnit t = SUnit.invalid;

            // The number before the suffix has commas turned into dots and is parsed with the
            // invariant culture, so "12,5px" gives 12.5 in pixel units. A parse failure is
            // reported, and the next suffix is tried.
            int p = str.IndexOf("px");
            if (str == "auto")
                return new Unit(0, SUnit.auto);
            if (p != -1)
            {
                try
                {
                    return new Unit(float.Parse(str.Substring(0, p).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), SUnit.pixel);
                }
                catch (Exception e)
                {
                    DevTools.Report("Ошибка парсинга единиц стиля " + str + "->" + e.Message, string.Empty, ReportLevel.warning);
                }
            }
            p = str.IndexOf('%');
            if (p != -1)
            {

                try
                {
                    return new Unit(float.Parse(str.Substring(0, p).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), SUnit.percent);
                }
                catch (Exception e)
                {
                    DevTools.Report("Ошибка парсинга единиц стиля " + str + "->" + e.Message, string.Empty, ReportLevel.warning);
                }
            }

            p = str.IndexOf("sh");
            if (p != -1)
            {

                try
                {
                    return new Unit(float.Parse(str.Substring(0, p).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), SUnit.screenHeight);
                }
                catch (Exception e)
                {
                    DevTools.Report("Ошибка парсинга единиц стиля " + str + "->" + e.Message, string.Empty, ReportLevel.warning);
                }
            }

            // When nothing matched, v and t still hold 0 and invalid.
            return new Unit(v, t);
        }



    }

    public struct ScreenHeight
    {
        float value;

        public ScreenHeight(float value)
        {
            this.value = value;
        }

        public static implicit operator Unit(ScreenHeight sh)
        {
            return new Unit(sh.value, SUnit.screenHeight);
        }
    }

    public struct Percent
    {
        float value;

        public Percent(float value)
        {
            this.value = value;
        }

        public static implicit operator Unit(Percent sh)
        {
            return new Unit(sh.value, SUnit.percent);
        }
    }

    /// <summary>
    /// Прямоугольник с едениицей измерения
    /// </summary>
    public struct StyleRect
    {
        public float top;
        public float left;
        public float right;
        public float bottom;

        public SUnit unitType;

        /// <summary>
        /// Arguments come in left, top, right, bottom order, which differs from the field order
        /// above.
        /// </summary>
        public StyleRect(float l, float t, float r, float b, SUnit type = SUnit.pixel)
        {
            this.left = l;
            this.top = t;
            this.bottom = b;
            this.right = r;
            this.unitType = type;
        }

        /// <summary>
        /// TopLeft point
        /// </summary>
        public Vector2 topLeft
        {
            get { return new Vector2(left, top); }
        }

        /// <summary>
        /// BottomRight point
        /// </summary>
        public Vector2 bottomRight
        {
            get { return new Vector2(right, bottom); }
        }

        public static StyleRect Lerp(StyleRect a, StyleRect b, float t)
        {
            // Each edge moves linearly with t and is not clamped, and the result is always in
            // pixel units. For example, left 0 to 100 at t 0.25 gives 25.
            return new StyleRect(a.left + (b.left - a.left) * t,
                                  a.top + (b.top - a.top) * t,
                                  a.right + (b.right - a.right) * t,
                                  a.bottom + (b.bottom - a.bottom) * t, SUnit.pixel);
        }

        public override string ToString()
        {
            // A rectangle prints as " StyleRect(left,top|right,bottom)".
            return " StyleRect(" + left + "," + top + "|" + right + "," + bottom + ")";
        }
    }
}
