using System;

namespace SelsaRen.DataGenerator.Fare
{
    /// <summary>
    /// Strings matching a regular expression (Fare's Xeger); a pattern Fare cannot read sets isIncorrectSyntax instead of throwing
    /// </summary>
    public class Xeger
    {
        private readonly global::Fare.Xeger m_xeger;

        public Xeger(string regex, Random random, ref bool isIncorrectSyntax)
        {
            try
            {
                m_xeger = new global::Fare.Xeger(regex, random);
                isIncorrectSyntax = false;
            }
            catch (Exception)
            {
                isIncorrectSyntax = true;
            }
        }

        /// <summary>
        /// A string the pattern matches; empty when the pattern could not be read
        /// </summary>
        public string Generate()
        {
            return m_xeger == null ? string.Empty : m_xeger.Generate();
        }
    }
}
