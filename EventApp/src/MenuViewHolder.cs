/*
 * Shows one MenuItem as a menu row. The constructor looks up the row's views once and sets the
 * title and icon fonts, and Bind fills them from the item each time the row is reused. With
 * branding present, Bind colours the text from MenuFontColor and shows a rounded counter only on
 * the row whose Id is "Dialogue". It also highlights the row whose Id equals the selected Id
 * passed in by the adapter.
 */
using System;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Graphics.Drawables;
using RenleDex.Standard.Model;
using EventApp;
using Resource = EventApp.Resource;

public class MenuViewHolder : RecyclerView.ViewHolder
{
    TextView title, icon,dialogCounter;
    LinearLayout llDialogCounter;
    ConstraintLayout CLmenuItem;
    public Android.Content.Context context;
    public MenuViewHolder(View itemView, Action<int> clickListener)
      : base(itemView)
    {
        context = itemView.Context;
        icon = itemView.FindViewById<TextView>(Resource.Id.menu_icon);
        title = itemView.FindViewById<TextView>(Resource.Id.menu_title);
        llDialogCounter = itemView.FindViewById<LinearLayout>(Resource.Id.linear_dialog_counter);
        dialogCounter = itemView.FindViewById<TextView>(Resource.Id.lblCounter);
        CLmenuItem = itemView.FindViewById<ConstraintLayout>(Resource.Id.CLmenuItem);
        title.SetTypeface(FontFactory.GetFontRegular(itemView.Context), Android.Graphics.TypefaceStyle.Normal);
        icon.SetTypeface(FontFactory.GetFontAwesome(itemView.Context), Android.Graphics.TypefaceStyle.Normal);
        // Position is read when the tap happens, not when the holder is built, so a recycled row
        // reports its current place.
        itemView.Click += (sender, e) => clickListener(base.Position);
    }

    public void Bind(MenuItem item, CustomBranding _customBranding, int count, string currentItem)
    {
        this.title.Text = item.Title;
        this.icon.Text = item.Icon;

        // This one glyph needs a different icon font; other rows get back the font set in the
        // constructor.
        if (item.Icon.Equals("\uf500")&&context!=null)
        {
            this.icon.SetTypeface(FontFactory.GetFontAwesomeFive(context), Android.Graphics.TypefaceStyle.Normal);
        }
        else if (context != null)
        {
            this.icon.SetTypeface(FontFactory.GetFontAwesome(context), Android.Graphics.TypefaceStyle.Normal);
        }
        // With no branding, counter visibility, colours and background stay as an earlier bind
        // left them on this reused view.
        if (_customBranding !=null)
        {
            if(item.Id.Equals("Dialogue"))
            {
                ProvideOvalShapeToDialogueCounter(_customBranding);
                llDialogCounter.Visibility = ViewStates.Visible;
                dialogCounter.Text = $"{count}";
            }
            else
            {
                llDialogCounter.Visibility = ViewStates.Gone;
            }

            // ParseColor accepts forms such as #RRGGBB or #AARRGGBB and throws on other text, so
            // branding colours must be in such a form.
            this.title.SetTextColor(Android.Graphics.Color.ParseColor(_customBranding.MenuFontColor));
            this.icon.SetTextColor(Android.Graphics.Color.ParseColor(_customBranding.MenuFontColor));
            setItemShadow(item,_customBranding,currentItem);
        }

    }

    private void setItemShadow(MenuItem item, CustomBranding _customBranding,string currentItemClick)
    {
        // Plain string equality, so a null currentItem matches only a row whose Id is also null.
        if (item.Id == currentItemClick)
        {
            var color = Android.Graphics.Color.ParseColor(_customBranding.MenuFontColor);
            this.CLmenuItem.SetBackgroundColor(color);
            // The alpha applies to the ColorDrawable that SetBackgroundColor just installed: 50 of
            // 255 is about 20 percent, so a white MenuFontColor gives a faint white tint.
            this.CLmenuItem.Background.SetAlpha(50);
        }
        else
        {
            this.CLmenuItem.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }

    /// <summary>
    /// Picks counter text and fill colours so the pill stands out from the menu background. When
    /// the menu background already equals one primary colour, the fill uses the other. Otherwise a
    /// dark PrimaryBackgroundColor becomes the fill with PrimaryFontColor text, and a light one
    /// swaps the two.
    /// </summary>
    private void ProvideOvalShapeToDialogueCounter(CustomBranding customBranding)
    {
        var drawable = new GradientDrawable();
        drawable.SetShape(ShapeType.Rectangle);
        // The radius is in pixels and larger than half a small counter's height, so the
        // rectangle's ends come out fully rounded.
        drawable.SetCornerRadius(100);

        // This is an exact string comparison, so "#FFFFFF" and "#ffffff" count as different and
        // fall through to the brightness check.
        if (customBranding.MenuBackgroundColor.Equals(customBranding.PrimaryFontColor))
        {
            dialogCounter.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
            drawable.SetColor((int)Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
            // The one-pixel stroke has the same colour as the fill, so no separate border shows.
            drawable.SetStroke(1,Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
          
        }
        else if (customBranding.MenuBackgroundColor.Equals(customBranding.PrimaryBackgroundColor))
        {
            dialogCounter.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
            drawable.SetColor((int)Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
            drawable.SetStroke(1, Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));

        }

        else if (Util.IsColorDark((Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor))))
        {
            this.dialogCounter.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
            drawable.SetColor((int)Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
            drawable.SetStroke(1, Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
        }
        else
        {
            this.dialogCounter.SetTextColor(Android.Graphics.Color.ParseColor(customBranding.PrimaryBackgroundColor));
            drawable.SetColor((int)Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
            drawable.SetStroke(1, Android.Graphics.Color.ParseColor(customBranding.PrimaryFontColor));
        }

        this.llDialogCounter.SetBackgroundDrawable(drawable);
    }

    private void UpdateTextViewSize(TextView textView)
    {
        // TextSize is in pixels, so the 3 dp step is converted to pixels and the sum is set back
        // in Px: at density 2, 28 px becomes 34 px.
        float textSize = textView.TextSize;
        float additionalSize = (float)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 3, textView.Context.Resources.DisplayMetrics);
        float newTextSize = textSize + additionalSize;
        textView.SetTextSize(Android.Util.ComplexUnitType.Px, newTextSize);
    }

}
