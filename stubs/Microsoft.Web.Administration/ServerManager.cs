// Stand-in for Microsoft.Web.Administration, which no registry serves: IIS is a host program and is
// not rebuilt. ServerManager reads and writes the application pools of applicationHost.config in
// the stand-ins' data folder; Recycle has no worker process to restart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private readonly string _path = Path.Combine(StubData.Folder, "applicationHost.config");
        private readonly XDocument _config;

        private ServerManager()
        {
            _config = XDocument.Load(_path);
            ApplicationPools = new ApplicationPoolCollection(_config.Descendants("applicationPools").Elements("add").Select(e => new ApplicationPool(e)).ToList());
        }

        public ApplicationPoolCollection ApplicationPools { get; }

        public static ServerManager OpenRemote(string serverName)
        {
            return new ServerManager();
        }

        public void CommitChanges()
        {
            _config.Save(_path);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Only enumerates here. The library's collection also has a by-name indexer, Add and Remove.
    /// </summary>
    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly List<ApplicationPool> _pools;

        internal ApplicationPoolCollection(List<ApplicationPool> pools)
        {
            _pools = pools;
        }

        public IEnumerator<ApplicationPool> GetEnumerator() => _pools.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ApplicationPool
    {
        internal ApplicationPool(XElement element)
        {
            Name = (string)element.Attribute("name");
            var processModel = element.Element("processModel");
            if (processModel == null)
            {
                processModel = new XElement("processModel");
                element.Add(processModel);
            }

            ProcessModel = new ApplicationPoolProcessModel(processModel);
        }

        public string Name { get; }

        public ApplicationPoolProcessModel ProcessModel { get; }

        public void Recycle()
        {
        }
    }

    public class ApplicationPoolProcessModel
    {
        private readonly XElement _element;

        internal ApplicationPoolProcessModel(XElement element)
        {
            _element = element;
        }

        public string UserName
        {
            get => (string)_element.Attribute("userName") ?? string.Empty;
            set => _element.SetAttributeValue("userName", value);
        }

        public bool LoadUserProfile
        {
            get => (bool?)_element.Attribute("loadUserProfile") ?? false;
            set => _element.SetAttributeValue("loadUserProfile", value ? "true" : "false");
        }
    }
}
