/*
 * Compares two doubles within an absolute tolerance, 0.0001 unless another is given, so 1.00005
 * counts as equal to 1.
 */
using System;

namespace TelnoZa.Extentions
{
    public static class DoubleExtensions
    {
        public static bool Equal(this double a, double b, double tolerance = 0.0001) => Math.Abs(a - b) <= tolerance;
    }
}
