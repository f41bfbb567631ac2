/*
 * Raises a possibly null delegate of several Windows Forms handler types with one call, doing
 * nothing when no handler is attached.
 */
using System;
using System.Windows.Forms;

namespace DrariNix.Extensions
{
    public static class EventBindingExtensions
    {
        /// <summary>
        /// The overloads differ only in their delegate and argument types, so the compiler picks
        /// the one that matches the event's handler type. The delegate arrives as a parameter, so
        /// the null check and the invoke see the same value.
        /// </summary>
        public static void BindEventHandler(this EventHandler handler, object sender, EventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        public static void BindEventHandler(this FormClosingEventHandler handler, object sender, FormClosingEventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        public static void BindEventHandler(this KeyEventHandler handler, object sender, KeyEventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        public static void BindEventHandler(this PaintEventHandler handler, object sender, PaintEventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        public static void BindEventHandler(this MouseEventHandler handler, object sender, MouseEventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        public static void BindEventHandler(this KeyPressEventHandler handler, object sender, KeyPressEventArgs args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
