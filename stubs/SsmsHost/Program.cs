// The SSMS host's part, and no more (SSMS does not run here): it offers the services the add-in asks for (the menu
// command service and the object chosen in Object Explorer, from this program's command line), loads the add-in,
// runs its command as the menu would, and asks whether SSMS may close. The package (IxvaVel_InstPackage) is created,
// but the Visual Studio shell it is sited in needs WPF, which Mono lacks: its Initialize is followed here, with the
// same loader and add-in.
// SsmsHost.exe <server> <database> [<user> <password>] [<table>]
using System;
using System.ComponentModel.Design;
using SelsaRen.Common.Extensibility;
using SelsaRen.Common.Extensibility.Enums;
using SelsaRen.Generate.Addin;
using SelsaRen.IxvaVel_Package;

namespace SsmsHost
{
    public class Selection : IObjectExplorerSelection
    {
        public string Server { get; set; }

        public string Database { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string Table { get; set; }
    }

    /// <summary>
    /// What SSMS offers the package: its menu commands and the chosen object
    /// </summary>
    public class Services : ILocalServiceProvider, IServiceProvider
    {
        private readonly MenuCommandService m_commands;
        private readonly Selection m_selection;

        public Services(Selection selection)
        {
            m_selection = selection;
            m_commands = new MenuCommandService(this);
        }

        public string Host { get { return "SSMS"; } }

        public string DllType { get { return "Inst"; } }

        public string HostVersion { get { return "150"; } }

        public object GetService(Type serviceType)
        {
            return GetServiceLocal(serviceType);
        }

        public object GetServiceLocal(Type serviceType)
        {
            if (serviceType == typeof(IMenuCommandService))
                return m_commands;
            return serviceType == typeof(IObjectExplorerSelection) ? m_selection : null;
        }

        public IServiceProvider GetSystemServiceProvider()
        {
            return this;
        }

        public void OnToolWindowCreated(object w)
        {
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("SsmsHost.exe <server> <database> [<user> <password>] [<table>]");
                return 2;
            }
            var selection = new Selection { Server = args[0], Database = args[1] };
            if (args.Length >= 4)
            {
                selection.User = args[2];
                selection.Password = args[3];
            }
            if (args.Length == 3 || args.Length == 5)
                selection.Table = args[args.Length - 1];

            Console.WriteLine("Package {0} created", new IxvaVel_InstPackage().GetType().FullName);
            var services = new Services(selection);
            var loader = new VsPackageLoader();
            loader.InitializeLoader(services, new Addin(), IDE.SSMS);
            if (!((IMenuCommandService)services.GetServiceLocal(typeof(IMenuCommandService))).GlobalInvoke(VsPackageLoader.AddinCommand))
            {
                Console.Error.WriteLine("The add-in's command is not registered");
                return 1;
            }
            bool canClose = true;
            loader.QueryCloseLoader(ref canClose);
            Console.WriteLine("SSMS may close: {0}", canClose);
            return 0;
        }
    }
}
