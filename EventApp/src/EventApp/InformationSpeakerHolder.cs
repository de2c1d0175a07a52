/*
 * Declares two plain types for an information list: a holder for a row's layouts, image and text
 * views, and a data class with Id, srNo, image, title, content type and content URL.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Runtime;
using Java.Lang;
using Android.Media;

namespace EventApp
{
    /// <summary>
    /// Deriving from Java.Lang.Object lets an instance be stored where Android expects a Java
    /// object, such as a view tag.
    /// </summary>
    public class InformationSpeakerItemHolder : Java.Lang.Object
    {
        public LinearLayout LinListItemLayout { get; set; }
        public LinearLayout LinTitleLayout { get; set; }
        public ImageView imgInformation { get; set; }
        public TextView lblInformationTitle { get; set; }
        public TextView txtDetailArrow { get; set; }
        public TextView lblInformationIcon { get; set; }

    }
    public class informationSpeakerBaseClass
    {
        public int Id { get; set; }
        public int srNo { get; set; }
        public string InformationImage { get; set; }
        public string InformationTitle { get; set; }

        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
    }
}
