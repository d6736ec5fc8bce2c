/*
 * Converts between DayOfWeek, which starts with Sunday as 0, and a Monday-first index where Monday
 * is 0 and Sunday is 6.
 */
using System;

namespace TelsaRio.Common.Common
{
    public static class DayOfWeekHelper
    {
        public static int ToInt(this DayOfWeek dayOfWeek){
            // Sunday (0) becomes (0+6)%7 = 6, and Monday (1) becomes 0.
            return (((int)dayOfWeek+6)%7);
        }

        public static DayOfWeek ToDayOfWeek(this int i){
            // Inverse of ToInt: 6 becomes 7%7 = 0 (Sunday), and 0 becomes Monday.
            i++;
            i%=7;
            return (DayOfWeek)i;
        }

        public static void Test(){

        }
    }
}
