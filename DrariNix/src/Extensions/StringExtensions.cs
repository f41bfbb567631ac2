/*
 * Parses text as a double using the current culture, giving 0.0 for null or unparsable input.
 */
namespace DrariNix.Extensions
{
    public static class StringExtensions
    {
        public static double ToDouble(this string str)
        {
            if(double.TryParse(str, out var result))
            {
                return result;
            }

            return 0.0;
        }
    }
}
