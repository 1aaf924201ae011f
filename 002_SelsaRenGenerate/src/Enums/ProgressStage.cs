/*
 * Internal progress stages numbered 0 to 3, with Undefined as the zero default.
 */
namespace SelsaRen.Generate.Enums
{
    enum ProgressStage
    {
        Undefined = 0,
        Connecting = 1,
        Loading = 2,
        Exporting = 3
    }
}
