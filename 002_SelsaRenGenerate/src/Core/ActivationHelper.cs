using SelsaRen.Activation;

namespace SelsaRen.Generate.Core
{
    public static class ActivationHelper
    {
        /// <summary>
        /// Whether the licence lets the program connect to a database
        /// </summary>
        public static bool IsConnectionAllowed(object connection)
        {
            return ActivationManager.Instance().State != ActivationState.TrialExpired;
        }
    }
}
