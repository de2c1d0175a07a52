/*
 * Fills in missing theme colors on application information before use.
 */
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using System;

namespace RenleDex.Standard.ViewModels
{
    public class CustomTheme
    {
        /// <summary>
        /// Changes the passed object in place and returns the same instance. If either CTA color is
        /// empty, both are replaced from the top-nav pair: when ColorsHelper reports the top-nav
        /// foreground as dark, that foreground becomes the CTA background and the top-nav
        /// background becomes the font color; otherwise the pair is copied as is. Any start
        /// background image forces a black start background and a white start foreground.
        /// colorProfile must be non-null.
        /// </summary>
        public ApplicationInformation UpdateColorProfile(ApplicationInformation applicationInformation)
        {
            var colorProfile = applicationInformation.colorProfile;
            if (String.IsNullOrEmpty(colorProfile.CTABackgroundColor) || String.IsNullOrEmpty(colorProfile.CTAFontColor))
            {
                if (ColorsHelper.IsColorDark(applicationInformation.colorProfile.TopNavForegroundColor))
                {
                    colorProfile.CTABackgroundColor = colorProfile.TopNavForegroundColor;
                    colorProfile.CTAFontColor = colorProfile.TopNavBackgroundColor;
                }
                else
                {
                    colorProfile.CTABackgroundColor = colorProfile.TopNavBackgroundColor;
                    colorProfile.CTAFontColor = colorProfile.TopNavForegroundColor;
                }
            }

            if (!String.IsNullOrEmpty(applicationInformation.startBackgroundImageUri))
            {
                applicationInformation.startBackgroundColor = "#000000";
                applicationInformation.startForegroundColor = "#FFFFFF";
            }

            return applicationInformation;
        }
    }
}
