/*
 * Translates the fixed display labels of generation actions into ActionName enum values, so that
 * callers such as the comparer can work with enum values instead of text.
 */
namespace SelsaRen.Generate.UI.Forms
{
    internal class ActionNameClass
    {
        public static ActionName GetActionNameValue(string actionName)
        {
            // Matching is exact and case-sensitive, and a null argument matches no case and falls
            // to the default.
            switch (actionName)
            {
                case ("Pre execution script"):
                    return ActionName.PRE_EXECUTION_SCRIPT;
                case "Post execution script":
                    return ActionName.POST_EXECUTION_SCRIPT;
                case "Clearing data":
                    return ActionName.CLEARING_DATA;
                case "Disabling check constraints":
                    return ActionName.DISABLING_CHECK_CONSTRAINT;
                case "Enabling check constraints":
                    return ActionName.ENABLING_CHECK_CONSTRAINT;
                case "Inserting rows":
                    return ActionName.INSERTING_ROWS;
                case "Disabling insert triggers":
                    return ActionName.DISABLING_INSERT_TRIGGERS;
                case "Enabling insert triggers":
                    return ActionName.ENABLING_INSERT_TRIGGERS;
                case "Disabling delete triggers":
                    return ActionName.DISABLING_DELETE_TRIGGERS;
                case "Enabling delete triggers":
                    return ActionName.ENABLING_DELTE_TRIGGERS;
                // Any unlisted label, such as "clearing data" in lower case, yields NONE rather
                // than throwing.
                default:
                    return ActionName.NONE;
            }
        }
    }
}
