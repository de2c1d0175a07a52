/*
 * Checks that a coordinate pair is inside valid latitude and longitude ranges and is not the 0,0
 * point.
 */
using System;

namespace RenleDex.Standard.HelperClasses
{
    public static class ValidateHelper {
         public static bool IsValidLatLang(double latitude, double longitude)
        {
            // Convert.ToInt32 rounds to the nearest integer, so 0.4, 0.3 counts as 0,0 and fails.
            // Latitude −89.6 rounds to −90, which the lower bound rejects.
            int _latitude = Convert.ToInt32(latitude);
            int _longitude = Convert.ToInt32(longitude);
            if (_latitude == 0 && _longitude == 0)
            {
                //The users lat and long are 0 and 0
                return false;
            }
            else
            {
                if (_latitude > -90 && _latitude<=90)
                {
                    if (_longitude > -180 && _longitude <= 180)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
    }
}
