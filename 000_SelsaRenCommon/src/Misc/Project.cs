using System;
using System.IO;
using System.Xml;
using SelsaRen.Common.Logging;

namespace SelsaRen.Common.Misc
{
    /// <summary>
    /// A project kept as an XML document: the product fills its elements and reads them back
    /// </summary>
    public abstract class Project
    {
        protected XmlDocument doc;
        protected XmlElement xe;

        protected Project()
        {
            HandleException = true;
        }

        public abstract string CurrentExt { get; }

        public abstract string Filter { get; }

        public string FileName { get; protected set; }

        /// <summary>
        /// Whether load errors are logged and answered with false instead of thrown
        /// </summary>
        public bool HandleException { get; set; }

        public abstract void FillProjectDocument();

        public abstract bool ReadProjectDocument(bool firstTime);

        /// <summary>
        /// Starts an empty project document
        /// </summary>
        public void New()
        {
            doc = new XmlDocument();
            xe = doc.CreateElement("Project");
            doc.AppendChild(xe);
            FileName = null;
        }

        /// <summary>
        /// The child element of the project with that name, added when missing
        /// </summary>
        public XmlElement GetXmlElement(string name)
        {
            if (xe == null)
                New();
            XmlElement element = xe[name];
            if (element == null)
            {
                element = doc.CreateElement(name);
                xe.AppendChild(element);
            }
            return element;
        }

        public bool LoadFromFile(string fileName, bool firstTime)
        {
            try
            {
                doc = new XmlDocument();
                doc.Load(fileName);
                xe = doc.DocumentElement;
                FileName = fileName;
                return ReadProjectDocument(firstTime);
            }
            catch (Exception e) when (HandleException && (e is IOException || e is XmlException || e is UnauthorizedAccessException))
            {
                Logger.Exception(e);
                return false;
            }
        }

        public void SaveToFile(string fileName)
        {
            New();
            FillProjectDocument();
            doc.Save(fileName);
            FileName = fileName;
        }
    }
}
