using System;
using System.Globalization;
using ProGen.CIL.Geometry;

namespace ProGen.CIL.Tools
{
    /// <summary>
    /// Values of the technology file, which writes numbers with a dot whatever the machine's culture.
    /// </summary>
    public static class StringExtensions
    {
        public static T ToType<T>(this string value)
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "x;y", for example "12.5;40".
        /// </summary>
        public static Point2D ToPoint2D(this string value)
        {
            var parts = value.Split(';');
            return new Point2D(parts[0].ToType<double>(), parts[1].ToType<double>());
        }
    }
}
