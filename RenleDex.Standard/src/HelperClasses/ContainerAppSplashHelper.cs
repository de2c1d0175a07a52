/*
 * Picks a splash screen image URL for a platform from a list of SplashModel entries.
 * GetContainerAppSplashScreens filters the list by platform, ignoring case, and works on copies.
 * It sets each copy's difference from the requested width and height, then asks ClosestTo which
 * difference on the chosen dimension lies nearest zero. GetiPhoneXSplashScreen instead looks for
 * one exact iOS size. Both return an empty string when the list is null.
 */
using RenleDex.Standard.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenleDex.Standard.HelperClasses
{
    public class ContainerAppSplashHelper
    {
        /// <summary>
        /// The type value "width" (any case) ranks entries by width, and any other value ranks them
        /// by height.
        /// </summary>
        public static string GetContainerAppSplashScreens(string platForm, int width, int heigth, string type, List<SplashModel> splashModelList)
        {
            if (splashModelList == null)
            {
                return string.Empty;
            }
            List<SplashModel> containerAppSplashList = splashModelList.Where(a => a.Platform.ToLower() == platForm.ToLower()).ToList();
            // The copies carry only Size, Id, Platform and URL, so writing WidthCal and HeigthCal
            // below leaves the caller's objects untouched.
            List<SplashModel> deepCloneContainerAppSplashList = containerAppSplashList.Select(containerAppSplashScreen => new SplashModel
            {
                Size = containerAppSplashScreen.Size,
                Id = containerAppSplashScreen.Id,
                Platform = containerAppSplashScreen.Platform,
                URL = containerAppSplashScreen.URL
            }).ToList();
            foreach (SplashModel splashCopy in deepCloneContainerAppSplashList)
            {
                // Example: widths 1080 and 1242 with a requested width of 1125 give -45 and 117,
                // so the 1080 entry is chosen.
                splashCopy.WidthCal = splashCopy.Width - width;
                splashCopy.HeigthCal = splashCopy.Height - heigth;
            }
            List<int> sizeList = type.ToLower() == "width" ? deepCloneContainerAppSplashList.OrderBy(a1 => a1.WidthCal).Select(a => a.WidthCal).ToList() : deepCloneContainerAppSplashList.OrderBy(a1 => a1.HeigthCal).Select(a => a.HeigthCal).ToList();
            // The list is sorted ascending and ClosestTo keeps only a strictly smaller difference,
            // so for -45 and 45 the negative one (the smaller image) wins. An empty list yields
            // int.MaxValue, which matches no entry and leads to the null return.
            int closesetValue = ClosestTo(sizeList, 0);
            SplashModel containerAppSplash = type.ToLower() == "width" ? deepCloneContainerAppSplashList.FirstOrDefault(a => a.WidthCal == closesetValue) : deepCloneContainerAppSplashList.FirstOrDefault(a => a.HeigthCal == closesetValue);
            if (containerAppSplash == null)
            {
                return null;
            }
            // Maps the winning copy back to its source entry by Id; with duplicate Ids the first
            // one is used.
            return containerAppSplashList.FirstOrDefault(a => a.Id == containerAppSplash.Id).URL;
        }

        public static string GetiPhoneXSplashScreen(List<SplashModel> splashModelList)
        {
            if (splashModelList == null)
            {
                return string.Empty;
            }
            List<SplashModel> containerAppSplashList = splashModelList.Where(a => a.Platform.ToLower() == "ios".ToLower()).ToList();
            // Returns null when no iOS entry is exactly 1125 by 2436.
            return containerAppSplashList?.FirstOrDefault(a => a.Width == 1125 && a.Height == 2436)?.URL;
        }

        /// <summary>
        /// The difference is computed as a long, so element minus target cannot overflow. The
        /// result is int.MaxValue when the collection is empty.
        /// </summary>
        private static int ClosestTo(IEnumerable<int> collection, int target)
        {
            int closest = int.MaxValue;
            int minDifference = int.MaxValue;

            foreach (int element in collection)
            {
                long diff = Math.Abs((long)element - target);
                if (minDifference > diff)
                {
                    minDifference = (int)diff;
                    closest = element;
                }
            }

            return closest;
        }
    }
}
