/*
 * Maps each CliReturnCodes value to a short lowercase phrase that describes it. The phrases are
 * keyed by the numeric code, so a caller can look up the text for any exit code the command line
 * returns.
 */
using System.Collections.Generic;
using SelsaRen.Generals.UI.Cli;

namespace SelsaRen.Generate.UI.Cli
{
    public static class CliReturnCodesHelper
    {
        /// <summary>
        /// Gets return code text
        /// </summary>
        /// <remarks>Every time a new return code is added, have to be updated</remarks>
        public static SortedDictionary<int, string> GetReturnCodeString()
        {

            // A new SortedDictionary is built on each call, and it keeps its keys in ascending
            // numeric order whatever order they are listed in here. Two enum members with the same
            // numeric value would make the initializer throw ArgumentException. A CliReturnCodes
            // member that is not listed has no text.
            return new SortedDictionary<int, string>
                   {
                       {(int) CliReturnCodes.ApplicationError, "application error"},
                       {(int) CliReturnCodes.ConnectionFailed, "connection failed"},
                       {(int) CliReturnCodes.ConnectionTimeout, "connection timeout"},
                       {(int) CliReturnCodes.DuplicatedSwitches, "duplicated switches"},
                       {(int) CliReturnCodes.ExecutionError, "execution error"},
                       {(int) CliReturnCodes.ExecutionTimeout, "execution timeout"},
                       {(int) CliReturnCodes.GeneralError, "general error"},
                       {(int) CliReturnCodes.IncompatibleSwitches, "incompatible switches"},
                       {(int) CliReturnCodes.InvalidActivationKey, "invalid activation key"},
                       {(int) CliReturnCodes.InvalidFilePath, "invalid file path"},
                       {(int) CliReturnCodes.InvalidProjectFile, "invalid project file"},
                       {(int) CliReturnCodes.InvalidSwitch, "invalid switch"},
                       {(int) CliReturnCodes.InvalidValue, "invalid value"},
                       {(int) CliReturnCodes.IOError, "input/output error"},
                       {(int) CliReturnCodes.MissingDependentSwitch, "missing dependent switch"},
                       {(int) CliReturnCodes.MissingArgument, "missing argument"},
                       {(int) CliReturnCodes.OperationCanceled, "operation canceled"},
                       {(int) CliReturnCodes.Success, "success"},
                       {(int) CliReturnCodes.TrialExpired, "trial has expired"},
                       {(int) CliReturnCodes.UnsupportedEdition, "unsupported edition"},
                       {(int) CliReturnCodes.ValueOutOfRange, "value out of range"}
                   };
        }
    }
}
