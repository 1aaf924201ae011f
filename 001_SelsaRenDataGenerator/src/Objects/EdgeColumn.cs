using System;

namespace SelsaRen.DataGenerator.Objects
{
    [Serializable]
    class EdgeColumn : Column
    {
        /// <summary>
        /// column type, either FROM or TO
        /// </summary>
        private EdgeColumnType m_type;

        /// <summary>
        /// Parent table
        /// </summary>
        private Common.Scripting.Sql2017Table m_owner;

        /// <summary>
        /// Edge columns start checked.
        /// </summary>
        public EdgeColumn(Common.Scripting.Sql2017Table owner, EdgeColumnType type)
        {
            m_owner = owner;
            m_type = type;

            _checked = true;
        }

        /// <summary>
        /// Export needs this to generate the insert statement
        /// </summary>
        public override string ToString()
        {
            // Only From gives "$from_id"; any other type gives "$to_id".
            return (m_type == EdgeColumnType.From ? "$from_id" : "$to_id");
        }

        /// <summary>
        /// Only the setter is overridden; reading Checked uses the base getter.
        /// </summary>
        public override bool Checked
        {
            set
            {
                _checked = value;
            }
        }

        #region CSharpType

        /// <summary>
        /// Edge column values are handled as strings.
        /// </summary>
        public override Type CSharpType => typeof(string);

        #endregion

    }
}
