/*
 * Clickable text spans that forward taps to an optional Click delegate and draw the span in a
 * fixed color without the default link underline; both classes behave the same.
 */
using System;
using Android.Views;
using Android.Text;
using Android.Graphics;
using Android.Text.Style;

namespace EventApp.HelperClasses
{
    public class CustomClickableSpanWithoutUnderline : ClickableSpan
    {
        public Action<View> Click;
        private Color _textColor;

        public CustomClickableSpanWithoutUnderline(Color textColor)
        {
            _textColor = textColor;
        }

        public override void OnClick(View widget)
        {
            // With no delegate assigned, a tap does nothing.
            if (Click != null)
            {
                Click(widget);
            }
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            // The base call applies the default link styling first, so the color and underline
            // setting that follow override it.
            base.UpdateDrawState(ds);
            ds.Color = _textColor;
            ds.UnderlineText = false;
        }

    }

    public class CustomClickableSpan : ClickableSpan
    {
        public Action<View> Click;
        private Color _textColor;

        public CustomClickableSpan(Color textColor)
        {
            _textColor = textColor;
        }

        public override void OnClick(View widget)
        {
            if (Click != null)
            {
                Click(widget);
            }
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            // Same order as above: base styling first, then the overrides.
            base.UpdateDrawState(ds);
            ds.UnderlineText = false;
            ds.Color = _textColor; // Set the color here
        }

    }
}
