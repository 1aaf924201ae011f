using System;
using System.ComponentModel.Design;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SelsaRen.Common.Extensibility;
using SelsaRen.Generate.Addin;
using System.Runtime.InteropServices;
using SelsaRen.Common.Extensibility.Enums;

namespace SelsaRen.IxvaVel_Package
{
    /// <summary>
    /// This is the class that implements a package initialization, registration as well as adding menu entries.
    /// The attribute PackageRegistration is used while setting up the provider entries. 
    /// The attribute InstalledProductRegistration is used for specifying the resource showing in help/about menu
    /// The following line takes care of registering the controls into the registry.
    /// The attribute UseManagedResourcesOnly tells VsPackageLoader to use the managed resources specified both in the .NET Framework assembly and in the satellite assemblies.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // This attribute registers the IContextMenuUtility (which derives from IOleCommandTarget) and expose the UI context as ctmenu.
    [ProvideMenuResource("Menus.ctmenu", 1)]
    // This attribute starts the package without a need to open any solution
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [Guid(GuidList.guidIxvaVel_PackagePkgString)]
    public sealed class IxvaVel_InstPackage : Package, ILocalServiceProvider
    {
        private VsPackageLoader loader;

        #region Host information

        public string Host
        {
            get { return "SSMS"; }
        }
        
        public string DllType
        {
            get { return "Inst"; }
        }

        public string HostVersion
        {
            // Several values in one string, separated by pipes.
            get { return "110|120|130|140|150"; }
        }

        #endregion
        
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public IxvaVel_InstPackage()
        {
        }
        
        #region Package Members

        /// <summary>
        /// Initialization of the package.
        /// </summary>
        protected override void Initialize()
        {
            // Created here rather than in the constructor because the package is sited only by
            // now. QueryClose and OnToolWindowCreated use the loader without a null check, so they
            // rely on Initialize having run.
            loader = new VsPackageLoader();
            loader.InitializeLoader(this, new Addin(), IDE.SSMS);
            base.Initialize();
        }

        protected override int QueryClose(out bool canClose)
        {
            // Starts true so the loader only needs to clear it to block closing.
            canClose = true;
            loader.QueryCloseLoader(ref canClose);
            // When the loader vetoes, this returns S_OK with canClose left false, so the base
            // class is asked only when the loader allows closing.
            return canClose ? base.QueryClose(out canClose) : VSConstants.S_OK;
        }

        public object GetServiceLocal(Type serviceType)
        {
            // Exposes the protected GetService to callers outside the package.
            return GetService(serviceType);
        }

        public IServiceProvider GetSystemServiceProvider()
        {
            // Package itself implements IServiceProvider, so the package acts as its own system
            // provider.
            return this;
        }

        public void OnToolWindowCreated(object w)
        {
            loader.OnToolWindowCreated(w);
        }
        #endregion
    }
}
