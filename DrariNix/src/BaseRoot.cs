/*
 * Declares an empty public class with no members.
 */
namespace DrariNix
{
    public class BaseRoot
    {
    }
}
