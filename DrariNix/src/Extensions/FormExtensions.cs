/*
 * Finds a form's first control with the given name, optionally among nested children; null if
 * absent or not a T.
 */
using System.Linq;
using System.Windows.Forms;

namespace DrariNix.Extensions
{
    public static class FormExtensions
    {
        public static T FindControlByName<T>(this Form form, string name, bool searchAllChildren) where T : Control
        {
            return form.Controls.Find(name, searchAllChildren).FirstOrDefault() as T;
        }
    }
}
