/*
 * Declares a single parameterless Execute action with no return value.
 */
namespace SelsaRen.Generate.Core.Exporting
{
    internal interface IExecute
    {
        void Execute();
    }
}
