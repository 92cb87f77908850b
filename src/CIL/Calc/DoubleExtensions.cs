using System;

namespace ProGen.CIL.Calc
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Equal within a thousandth of a millimetre.
        /// </summary>
        public static bool IsEqual(this double value, double other)
        {
            return Math.Abs(value - other) < 0.001;
        }
    }
}
