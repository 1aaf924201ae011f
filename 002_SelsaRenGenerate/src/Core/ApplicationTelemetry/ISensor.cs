/*
 * Declares one parameterless method, SendMetric, that returns nothing.
 */
namespace SelsaRen.Generate.Core.ApplicationTelemetry
{
    internal interface ISensor
    {
        void SendMetric();
    }
}
