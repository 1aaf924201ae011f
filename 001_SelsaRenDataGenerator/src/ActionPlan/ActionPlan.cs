/*
 * Builds an ordered plan of database work as a list of operation records. Each record sets an
 * OperationType so a consumer can switch on Type and cast to the matching subclass to read its
 * extra fields. Table operations keep their Table in the untyped Object property. Script
 * operations carry a file path and a ScriptType instead and leave Object unset.
 * DataGeneratorActionPlan only holds the list; nothing here runs or reorders the steps, so the
 * sequence is whatever order callers append in.
 */
using System;
using System.Collections.Generic;
using SelsaRen.DataGenerator.Objects;

namespace SelsaRen.DataGenerator.ActionPlan
{
    /// <summary>
    /// Values are implicit and follow declaration order from 0, so inserting a member in the middle
    /// renumbers every member after it.
    /// </summary>
    public enum OperationType
    {
        PRE_EXECUTION_SCRIPT = 0,
        INSERTING_ROWS,
        DISABLING_CHECK_CONSTRAINT,
        CLEARING_DATA,
        DISABLING_INSERT_TRIGGERS,
        DISABLING_DELETE_TRIGGERS,
        POST_EXECUTION_SCRIPT,
        BACKUP_DATABASE
    }

    public class OperationBase
    {
        /// <summary>
        /// The table operations here store a Table; the script operations leave it null, so readers
        /// must check Type before casting.
        /// </summary>
        public System.Object Object { get; set; }
        public OperationType Type { get; set; }
    }
    
    public class OperationInserting : OperationBase
    {
        /// <summary>
        /// CountRows is the requested count set by the constructor; ActualCountRows is not set here
        /// and stays 0 until other code assigns it.
        /// </summary>
        public int CountRows { get; set; }
        public int ActualCountRows { get; set; }
        
        public OperationInserting(Table t, int cnt)
        {
            this.Type = OperationType.INSERTING_ROWS;
            this.CountRows = cnt;
            this.Object = t;
        }
    }

    public class OperationBackupDatabase : OperationBase
    {
        public OperationBackupDatabase(Table t)
        {
            this.Object = t;
            this.Type = OperationType.BACKUP_DATABASE;
        }
    }

    public class OperationDisablingCheckConstraint : OperationBase
    {
        /// <summary>
        /// One class covers both directions: true disables the constraint and false re-enables it.
        /// </summary>
        public bool IsDisabling { get; set; }

        public string ConstraintName { get; set; }
        
        public OperationDisablingCheckConstraint(Table t, bool isDisabling, string constraintName)
        {
            this.Type = OperationType.DISABLING_CHECK_CONSTRAINT;
            this.ConstraintName = constraintName;
            this.IsDisabling = isDisabling;
            this.Object = t;
        }

    }

    public class OperationDisablingInsertTriggers : OperationBase
    {
        public bool IsDisabling { get; set; }

        /// <summary>
        /// In both trigger operations the name argument is stored in ConstraintName.
        /// </summary>
        public string ConstraintName { get; set; }

        public OperationDisablingInsertTriggers(Table t, bool isDisabling, string name)
        {
            this.Type = OperationType.DISABLING_INSERT_TRIGGERS;
            this.ConstraintName = name;
            this.IsDisabling = isDisabling;
            this.Object = t;
        }
    }

    public class OperationDisablingDeleteTriggers : OperationBase
    {
        public bool IsDisabling { get; set; }

        public string ConstraintName { get; set; }

        public OperationDisablingDeleteTriggers(Table t, bool isDisabling, string name)
        {
            this.Type = OperationType.DISABLING_DELETE_TRIGGERS;
            this.ConstraintName = name;
            this.IsDisabling = isDisabling;
            this.Object = t;
        }
    }

    public class OperationClearingData : OperationBase
    {
        public long RowCount { get; set; }
        
        public OperationClearingData(Table t)
        {
            this.Type = OperationType.CLEARING_DATA;
            this.Object = t;
            // The row count is read once, when the operation is built, so later changes to the
            // table are not reflected; t must not be null.
            this.RowCount = t.BaseTable.RowCount;
        }
    }

    /// <summary>
    /// The pre and post script operations differ only in the Type they set; both take ScriptFile
    /// and ProcessingScriptType from AdditionalScriptOperation.
    /// </summary>
    public class OperationPreExecutionScript : AdditionalScriptOperation
    {
        public OperationPreExecutionScript(string scriptFile, ScriptType scriptType)
        {
            this.Type = OperationType.PRE_EXECUTION_SCRIPT;
            this.ScriptFile = scriptFile;
            this.ProcessingScriptType = scriptType;
        }
    }
    
    public class OperationPostExecutionScript : AdditionalScriptOperation
    {
        public OperationPostExecutionScript(string scriptFile, ScriptType scriptType)
        {
            this.Type = OperationType.POST_EXECUTION_SCRIPT;
            this.ScriptFile = scriptFile;
            this.ProcessingScriptType = scriptType;
        }
    }

    public class AdditionalScriptOperation : OperationBase
    {
        public string ScriptFile { get; set; }

        public ScriptType ProcessingScriptType { get; set; }
    }
    
    public class DataGeneratorActionPlan
    {
        public DataGeneratorActionPlan()
        {
            // The list exists from construction so operations can be appended at once; the setter
            // can still replace it.
            ActionPlan = new List<OperationBase>();
        }
        public List<OperationBase> ActionPlan { get; set; }

    }
}
