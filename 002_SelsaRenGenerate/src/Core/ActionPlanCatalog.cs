/*
 * Holds one action plan entry with its description, operation type, name, target object and
 * enabled flag; because the class is also a list of its own type, entries can hold child entries
 * and nest as a tree.
 */
using SelsaRen.DataGenerator;
using System;
using System.Collections.Generic;
using SelsaRen;

namespace SelsaRen.Generate.Core
{
    public class ActionPlanCatalog : List<ActionPlanCatalog>
    {
        #region Properties

        public string Description { get; set; }

        public SelsaRen.DataGenerator.ActionPlan.OperationType ActionType { get; set; }

        public string ActionName { get; set; }

        public string Object { get; set; }

        public bool Enable { get; set; }
        #endregion

    }
}
