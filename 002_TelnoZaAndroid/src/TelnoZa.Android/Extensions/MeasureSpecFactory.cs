/*
 * Reads and builds Android measure specs: GetSize keeps only the low 30 bits of a spec, and
 * MakeMeasureSpec adds the mode's integer value to the size.
 */
using Android.Views;

namespace TelnoZa.Droid.Extensions
{
    public class MeasureSpecFactory
    {
        public static int GetSize(int measureSpec)
        {
            return measureSpec & (1 << 30) - 1;
        }

        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            return size + (int)mode;
        }
    }
}
