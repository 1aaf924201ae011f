/*
 * Severity levels numbered 0 to 3 in order: None, Message, Warning, Error.
 */
namespace SelsaRen.Generate.Core
{
    public enum WarningType
    {
        None = 0,
        Message,
        Warning,
        Error
    }
}
