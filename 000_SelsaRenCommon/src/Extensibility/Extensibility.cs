using System;
using System.ComponentModel.Design;
using SelsaRen.Common.Extensibility.Enums;

namespace SelsaRen.Common.Extensibility.Enums
{
    /// <summary>
    /// The host program an add-in package runs in
    /// </summary>
    public enum IDE
    {
        SSMS
    }
}

namespace SelsaRen.Common.Extensibility
{
    /// <summary>
    /// The add-in package as the loader sees it: the host's services and what the package is
    /// </summary>
    public interface ILocalServiceProvider
    {
        string Host { get; }

        string DllType { get; }

        string HostVersion { get; }

        object GetServiceLocal(Type serviceType);

        IServiceProvider GetSystemServiceProvider();

        void OnToolWindowCreated(object w);
    }

    /// <summary>
    /// The node chosen in the host's object explorer: a database, or a table of it, and the login of its connection
    /// (empty for Windows authentication). The host offers it as a service.
    /// </summary>
    public interface IObjectExplorerSelection
    {
        string Server { get; }

        string Database { get; }

        string User { get; }

        string Password { get; }

        /// <summary>
        /// The chosen table (schema.name), or empty when a database is chosen
        /// </summary>
        string Table { get; }
    }

    /// <summary>
    /// A product's add-in: the command it runs on the host's chosen object
    /// </summary>
    public interface IAddin
    {
        void Execute(IObjectExplorerSelection selection);
    }

    /// <summary>
    /// Joins an add-in to the package that the host loads: registers the add-in's command with the package's menu
    /// command service, and runs it on the object chosen in the host
    /// </summary>
    public class VsPackageLoader
    {
        /// <summary>
        /// The package's command (command set GuidList.guidIxvaVel_PackageCmdSet, command 0x0100 of Menus.ctmenu)
        /// </summary>
        public static readonly CommandID AddinCommand = new CommandID(new Guid("ba2be91a-5111-48c3-800f-11fe16627c5c"), 0x0100);

        private ILocalServiceProvider m_host;
        private MenuCommand m_command;

        public IDE Ide { get; private set; }

        public void InitializeLoader(ILocalServiceProvider host, IAddin addin, IDE ide)
        {
            m_host = host;
            Ide = ide;
            var commands = host.GetServiceLocal(typeof(IMenuCommandService)) as IMenuCommandService;
            if (commands == null)
                return;
            m_command = new MenuCommand((sender, e) => addin.Execute(m_host.GetServiceLocal(typeof(IObjectExplorerSelection)) as IObjectExplorerSelection), AddinCommand);
            commands.AddCommand(m_command);
        }

        /// <summary>
        /// The host asks before closing: the add-in keeps nothing open (the program it starts runs on its own), so the
        /// host may close; the command goes
        /// </summary>
        public void QueryCloseLoader(ref bool canClose)
        {
            var commands = m_host?.GetServiceLocal(typeof(IMenuCommandService)) as IMenuCommandService;
            if (canClose && commands != null && m_command != null)
                commands.RemoveCommand(m_command);
        }

        /// <summary>
        /// The add-in has no tool window of its own
        /// </summary>
        public void OnToolWindowCreated(object w)
        {
        }
    }
}
