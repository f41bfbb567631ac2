using System.Windows.Forms;

namespace KMTronic
{
    /// <summary>
    /// Clamps before assigning, because setting NumericUpDown.Value outside Minimum..Maximum throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static class NumericUpDownExtensions
    {
            /// <summary>
            /// Sets the Numericupdown value checks it first agains allowed max and min.
            /// </summary>
        public static void SetValue(this NumericUpDown numericUpDown, decimal value)
        {
            if (value < numericUpDown.Minimum)
            {
                value = numericUpDown.Minimum;
            }
            else if (value > numericUpDown.Maximum)
            {
                value = numericUpDown.Maximum;
            }

            numericUpDown.Value = value;
        }
    }
}
