using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SelsaRen.Common.Extensibility;

namespace SelsaRen.Generate.Addin
{
    /// <summary>
    /// The SSMS add-in's command: starts the program on the server, database and table chosen in Object Explorer
    /// </summary>
    public class Addin : IAddin
    {
        public void Execute(IObjectExplorerSelection selection)
        {
            if (selection == null || string.IsNullOrEmpty(selection.Database))
                return;
            string arguments = string.Join(" ", Arguments(selection).Select(a => "\"" + a.Replace("\"", "\\\"") + "\""));
            Process.Start(new ProcessStartInfo(typeof(Addin).Assembly.Location, arguments) { UseShellExecute = false });
        }

        /// <summary>
        /// addin &lt;server&gt; &lt;database&gt; [&lt;user&gt; &lt;password&gt;] [&lt;table&gt;], as Program.Main reads them
        /// </summary>
        internal static string[] Arguments(IObjectExplorerSelection selection)
        {
            var arguments = new List<string> { "addin", selection.Server, selection.Database };
            if (!string.IsNullOrEmpty(selection.User))
            {
                arguments.Add(selection.User);
                arguments.Add(selection.Password ?? string.Empty);
            }
            if (!string.IsNullOrEmpty(selection.Table))
                arguments.Add(selection.Table);
            return arguments.ToArray();
        }
    }
}
