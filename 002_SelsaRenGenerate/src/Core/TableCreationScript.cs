/*
 * Shows the CREATE script of the table currently selected in GenerateCommon. CreationScript gets
 * the script text from CreateScriptFormatted and writes it to a .sql file named after the table in
 * a per-user temp folder. It then opens that file in ScriptShower on the main form and deletes it
 * afterward. An empty script produces an information message instead of the viewer.
 */
namespace SelsaRen.Generate.Core
{
	using System;
	using System.Globalization;
	using System.IO;
	using ViewModel.Common;
    using SelsaRen.Common.Scripting;
    using static SelsaRen.Common.Dependency.ServerParser;
    using SelsaRen.Common.Dependency;
    using SelsaRen.Common.UI.Forms;
    using SelsaRen.Generate.Properties;
    using Generate.UI.Forms;

    public class TableCreationScript
    {
		private GenerateCommon m_common;

		public TableCreationScript()
		{
			m_common = GenerateCommon.Instance;
		}

        internal void CreationScript()
        {
            GenerateCommon m_common = GenerateCommon.Instance;

            if (m_common.Table != null)
            {
				ISqlObject baseTable = this.m_common.Table.BaseTable;
				string valueToWrite = CreateScriptFormatted(baseTable);
				string tempFileName = GenerateTempFileName(m_common.Table.ToString());
				using (StreamWriter fin = new StreamWriter(tempFileName))
                {
                    fin.Write(valueToWrite);
                    // An empty result, including the one returned after a parsing error, shows the
                    // no-DDL message and returns before the viewer opens.
                    if (valueToWrite == "")
                    {
                        MetroMessage.Info(MainForm.Instance, GuiStrings.NO_DDL_CODE_FOR_SELECTED_OBJECT);
                        return;
                    }
                }
                SelsaRen.Common.UI.Forms.ScriptShower.ShowFile(MainForm.Instance, tempFileName, null, m_common.Table.ToString(), true, false, null, null, true);
                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }


        }

        /// <summary>
        /// Builds a fixed path per table name under LocalApplicationData and creates the folder
        /// when it is missing; the same table always maps to the same file, which StreamWriter
        /// overwrites.
        /// </summary>
        private string GenerateTempFileName(string tableName)
        {
            string tempPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Temp\SelsaRen\IxvaVel");

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            string filename = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", tableName, "sql");
            return System.IO.Path.Combine(tempPath, filename);

        }

		/// <summary>
		/// Create string to write to SQL file for script creation
		/// </summary>
		/// <param name="obj">Object ISqlObject</param>
		/// <returns>string</returns>
		private string CreateScriptFormatted(ISqlObject obj)
        {
            if (obj != null)
            {
	            // Names are bracket-delimited and completed with the owner; when the formatter
	            // ignores case in names, the object name is lowercased with the invariant culture.
	            var parameters = new ObjectNameHandlingParameters()
	            {
		            Including = IncludingType.ExternalReferences,
		            Delimiter = QuoteType.SquareBrackets,
		            Rule = DelimitingRule.EnsureComplete,
		            ObjectOwnerSchema = obj.Owner,
		            ObjectName = obj.Formater.Options.IgnoreCaseInNames ? obj.Name.ToLower(CultureInfo.InvariantCulture) : obj.Name,
	            };

                string scriptValue = string.Empty;
				// These options are set on the object's formatter before ScriptCreate so scripting
				// runs with collations ignored and users and schemas always loaded.
				obj.Formater.Options.IgnoreCollations = true;
                obj.Formater.Options.AlwaysLoadUsersAndSchemas = true;
                obj.ScriptCreate(out scriptValue);

                // A failure in HandleObjectNames falls through to the empty string, which the
                // caller treats as having no script.
                try
                {
                    return ScriptTools.HandleObjectNames(scriptValue, parameters, obj.Formater.Options.AddWithEncryption);
                }
                catch
                {
                    // some error happened while parsing script, but don't hinder customer to continue script generation
                }
            }

            return "";
        }
    }
}
