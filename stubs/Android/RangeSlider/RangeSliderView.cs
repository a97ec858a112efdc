// Stand-in for the XamarinRangeSlider widget (RangeSlider.RangeSliderView): a slider with two
// thumbs between a minimum and a maximum. It keeps its values (the screen shows them); its
// LeftValueChanged / RightValueChanged handlers hear each change of a thumb's value, whether a
// person moves the thumb or the app sets the value.
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Views;

namespace RangeSlider
{
    public class RangeSliderView : View
    {
        public RangeSliderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        float leftValue, rightValue;

        public float LeftValue
        {
            get => leftValue;
            set { if (value != leftValue) { leftValue = value; LeftValueChanged?.Invoke(value); } }
        }

        public float RightValue
        {
            get => rightValue;
            set { if (value != rightValue) { rightValue = value; RightValueChanged?.Invoke(value); } }
        }

        public event Action<float> LeftValueChanged;

        public event Action<float> RightValueChanged;

        // A person drags the thumbs to "LEFT RIGHT" (kept within the range, left not past right).
        internal void Slide(string values)
        {
            var parts = values.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float left)
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float right))
            {
                throw new AndroidStandIn.AppException("A range slider takes \"LEFT RIGHT\"");
            }
            left = Math.Max(MinValue, Math.Min(left, MaxValue));
            right = Math.Max(left, Math.Min(right, MaxValue));
            LeftValue = left;
            RightValue = right;
        }

        internal override string DescribeState()
        {
            return "range " + Number(LeftValue) + ".." + Number(RightValue) + " of " + Number(MinValue) + ".." + Number(MaxValue);
        }

        static string Number(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
