/*
 * Names the exit codes a command-line run returns: zero for success, one for a general error, the
 * switch-parsing codes and the remaining fixed numbers up to 20.
 */
using SelsaRen.Common.Cli;

namespace SelsaRen.Generate.UI.Cli
{
    /// <summary>
    /// The return codes of a command-line run (the program's own codes, from 101, are in CliOutputHelper)
    /// </summary>
    public enum CliReturnCodes
    {
        Success = 0,
        GeneralError = 1,
        /// <summary>
        /// Four members take their values from CliSwitchCollection's constants, so a code returned
        /// by the shared switch parser maps straight onto this enum.
        /// </summary>
        InvalidSwitch = CliSwitchCollection.InvalidSwitchCode,
        MissingArgument = CliSwitchCollection.MissingArgumentCode,
        InvalidValue = CliSwitchCollection.InvalidValueCode,
        ValueOutOfRange = 5,
        DuplicatedSwitches = CliSwitchCollection.DuplicatedSwitchesCode,
        IncompatibleSwitches = 7,
        MissingDependentSwitch = 8,
        InvalidFilePath = 9,
        IOError = 10,
        InvalidProjectFile = 11,
        ConnectionFailed = 12,
        ConnectionTimeout = 13,
        ExecutionError = 14,
        ExecutionTimeout = 15,
        OperationCanceled = 16,
        ApplicationError = 17,
        TrialExpired = 18,
        InvalidActivationKey = 19,
        UnsupportedEdition = 20
    }
}
