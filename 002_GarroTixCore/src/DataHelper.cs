using System;
using System.Globalization;

namespace GarroTix.Core
{
    /// <summary>
    /// Reads numbers and dates written with the invariant culture. Text that does not parse gives
    /// 0 (or DateTime.MinValue), so half-typed editor input is read as 0.
    /// </summary>
    public static class DataHelper
    {
        public static int ParseInt(string value)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static float ParseFloat(string value)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
        }

        public static double ParseDouble(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
        }

        /// <summary>
        /// Reads dates as DateTime.ToString(CultureInfo.InvariantCulture) writes them.
        /// </summary>
        public static DateTime ParseDate(string value)
        {
            DateTime result;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
        }
    }
}
