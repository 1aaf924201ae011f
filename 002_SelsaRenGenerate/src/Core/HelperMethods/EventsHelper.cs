using System.Reflection;
using System.Windows.Forms;

namespace SelsaRen.Generate.Core.HelperMethods
{
    public static class EventsHelper
    {
        /// <summary>
        /// Clears the private event list inherited from Component, dropping every handler
        /// registered through it. Reflection failures are swallowed.
        /// </summary>
        public static void RemoveEvents(this Control target)
        {
            try
            {
                typeof(System.ComponentModel.Component).GetField("events", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, null);
            }
            catch { } //No error handling is welcome method can fail on some systems
        }
    }
}
