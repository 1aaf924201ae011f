/*
 * Wraps a schema view and copies its owner and name into plain properties, so XML, which skips
 * BaseView, still keeps them. ToString joins them as "Owner.Name".
 */
using System;
using System.Xml.Serialization;
using SelsaRen.Common.Scripting;

namespace SelsaRen.DataGenerator
{
    /// <summary>
    /// A database view of the project (a source for table generators)
    /// </summary>
    [Serializable]
    public class View
    {
        public View()
        {
        }

        public View(SqlView baseView)
        {
            BaseView = baseView;
            Owner = baseView.Owner;
            Name = baseView.Name;
        }

        [XmlIgnore]
        public SqlView BaseView { get; private set; }

        public string Owner { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Owner + "." + Name;
        }
    }
}
