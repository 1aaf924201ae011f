using System;
using System.Reflection;

namespace SelsaRen.Common.Misc
{
    /// <summary>
    /// The products of the suite
    /// </summary>
    public enum SelsaRenProductId
    {
        SelsaRenData,
        Generate
    }

    public static class SelsaRenProductIdExtensions
    {
        /// <summary>
        /// Both ids name the data generation product
        /// </summary>
        public static string ProductName(this SelsaRenProductId id)
        {
            return "SelsaRen Generate";
        }

        public static string ProductNameNoSpace(this SelsaRenProductId id)
        {
            return id.ProductName().Replace(" ", string.Empty);
        }
    }

    /// <summary>
    /// What a product tells of itself; a product overrides what differs from its assembly
    /// </summary>
    public abstract class IProductInfo
    {
        public virtual string ProductName
        {
            get { return string.Empty; }
        }

        public virtual string UpdateManifestLocation
        {
            get { return string.Empty; }
        }

        public virtual Version Version
        {
            get { return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version; }
        }
    }

    /// <summary>
    /// The running product: its id, name and version
    /// </summary>
    public class ProductInfo
    {
        private static readonly ProductInfo s_instance = new ProductInfo();
        private IProductInfo m_info;

        public static ProductInfo Instance
        {
            get { return s_instance; }
        }

        public SelsaRenProductId ProductId { get; private set; }

        public void Initialize(SelsaRenProductId productId, IProductInfo info)
        {
            ProductId = productId;
            m_info = info;
        }

        /// <summary>
        /// The product's own name, else the product of the program that runs, else the name of its id
        /// </summary>
        public string ProductName
        {
            get
            {
                string name = m_info == null ? null : m_info.ProductName;
                var product = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>();
                if (string.IsNullOrEmpty(name) && product != null)
                    name = product.Product;
                return string.IsNullOrEmpty(name) ? ProductId.ProductName() : name;
            }
        }

        public Version Version
        {
            get { return m_info == null ? (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version : m_info.Version; }
        }

        /// <summary>
        /// The version as major.minor.build.revision
        /// </summary>
        public string FormatVersion
        {
            get { return Version.ToString(); }
        }
    }
}
