namespace SelsaRen.Generate.UI.Forms
{
    /// <summary>
    /// The steps of an action plan, in the order they run
    /// </summary>
    internal enum ActionName
    {
        PRE_EXECUTION_SCRIPT,
        DISABLING_INSERT_TRIGGERS,
        DISABLING_DELETE_TRIGGERS,
        DISABLING_CHECK_CONSTRAINT,
        CLEARING_DATA,
        INSERTING_ROWS,
        ENABLING_CHECK_CONSTRAINT,
        ENABLING_DELTE_TRIGGERS,
        ENABLING_INSERT_TRIGGERS,
        POST_EXECUTION_SCRIPT,
        NONE
    }
}
