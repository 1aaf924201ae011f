/*
 * Sorts action labels by the underlying values of the ActionName enum they map to, not
 * alphabetically.
 */
using System.Collections;

namespace SelsaRen.Generate.UI.Forms
{
    internal class ActionNameComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            // Stays -1 when either argument is not a string, even when both are null.
            int result = -1;
            string xObj = x as string;
            string yObj = y as string;

            if (xObj != null && yObj != null)
            {
                ActionName xName = ActionNameClass.GetActionNameValue(xObj);
                ActionName yName = ActionNameClass.GetActionNameValue(yObj);

                result = xName == yName ? 0 : xName < yName ? -1 : 1;
            }

            return result;
        }
    }
}
