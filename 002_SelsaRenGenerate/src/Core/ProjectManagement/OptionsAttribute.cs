/*
 * Attribute that marks a property with a friendly name and a flag for whether its data may be
 * serialized.
 */
using System;

namespace SelsaRen.Generate.Core.ProjectManagement
{
    /// <summary>
    /// AllowMultiple false permits at most one of these on a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class OptionsAttribute : Attribute
    {
        //is this data serializable
        private readonly bool m_serializable;

        /// <summary>
        /// Not readonly, because the Name setter can replace it after construction.
        /// </summary>
        private string m_name;

        //init with friendly name
        public OptionsAttribute(string name)
        {
            // With this constructor m_serializable keeps its default of false.
            m_name = name;
        }

        //init with friendly name and serializable
        public OptionsAttribute(string name, bool serializable)
            : this(name, serializable, false)
        {
        }

        //init with all properties
        public OptionsAttribute(string name, bool serializable, bool confidential)
        {
            m_name = name;
            m_serializable = serializable;
        }

        public string Name
        {
            set { m_name = value; }
            get { return m_name; }
        }

        public bool Serializable
        {
            get { return m_serializable; }
        }
    }
}
