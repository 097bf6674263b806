/*
 * Static helpers that format times as two-digit, colon-separated strings and check the culture,
 * the operating system and the monitor's aspect ratio.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace GalnoLio
{
    public static class ExtraUtils
    {
        public static string TimeToHHMMSSString(int timeInSec)
        {
            // Example: 3725 s gives 1 hour, 125 s left, then 2 minutes and 5 seconds, so
            // "01:02:05"; D2 is a minimum width, so 100 or more hours print three digits.
            int hours = timeInSec / (3600);
            int totalSecondsWithoutHours = timeInSec - (hours * 3600);
            int minutes = totalSecondsWithoutHours / 60;
            int totalSecondsWithoutHoursAndMinutes = totalSecondsWithoutHours - (minutes * 60);
            int seconds = totalSecondsWithoutHoursAndMinutes;

            return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
        }

        public static string TimeToMMSSMsMsString(int timeInMs)
        {
            // The third field scales the sub-second part to 0–59 rather than showing milliseconds:
            // for 61750 ms, 750/100 = 7.5, times 60 = 450, divided by 10 = 45, so "01:01:45".
            int millSeconds = ((int)(((timeInMs % 1000) / 100F) * 60F)) / 10;
            int totalSeconds = timeInMs / 1000;
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;
            return string.Format("{0:D2}:{1:D2}:{2:D2}", minutes, seconds, millSeconds);
        }

        public static bool IsChinese
        {
            get
            {
                var ci = CultureInfo.CurrentCulture;
                // Matches any culture whose English name contains "Chinese", for example both
                // simplified and traditional variants.
                if (ci.EnglishName.Contains("Chinese")) return true;
                else return false;
            }
        }

        public static bool IsMac
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return true;
                else return false;
            }
        }

        /// <summary>
        /// 是否是宽屏显示器
        /// </summary>
        public static bool IsExtraWideMonitor
        {
            get
            {
                // Uses Nez's monitor size; 2560x1080 gives 2.37 and counts as wide, while
                // 1920x1080 gives 1.78 and does not.
                float aspectRatio = (float)Nez.Screen.MonitorWidth / Nez.Screen.MonitorHeight;
                if(aspectRatio >= 2)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 19.9的低宽显示器
        /// </summary>
        public static bool IsNarrowMonitor
        {
            get
            {
                DisplayMode mode = Nez.Core.GraphicsDevice.DisplayMode;
                // Uses the graphics device's display mode instead; 1920x1200 gives 1.6 and counts
                // as narrow, while 16:9 (1.78) does not.
                float aspectRatio = (float)mode.Width / mode.Height;
                if (aspectRatio <= 1.7f)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
