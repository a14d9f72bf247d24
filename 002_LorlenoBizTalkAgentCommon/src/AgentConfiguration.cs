/*
 * Loads the agent's settings from every .conf XML file in a fixed folder under the machine-wide
 * application data directory, and falls back to a single default localhost.conf when none can be
 * read. Load calls LoadExistingConfigurations, which runs ReadFromXml on each file. ReadFromXml
 * deserializes the file and reserializes it; when the bytes differ, it backs up the file and
 * rewrites it through Save, so the file ends up in the form Save writes. Errors go to an optional
 * EventLog through LogError, so the loaders return null, an empty array or an unsaved object
 * instead of throwing.
 */
namespace Lorleno.BizTalk.Agent.Common
{
    using Lorleno.Common.Configuration;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    public class AgentConfiguration
    {
        /// <summary>
        /// Shared by all instances; each readable .conf file in this folder becomes one
        /// configuration.
        /// </summary>
        public static readonly string ConfigDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LORLENO Innovation", "BizTalk Agent");
        /// <summary>
        /// Chains to the parameterless constructor so the defaults are set before the path is
        /// stored.
        /// </summary>
        public AgentConfiguration(string configPath) : this()
        {
            ConfigPath = configPath;
        }
        private AgentConfiguration()
        {
            // Defaults for a configuration made through the public constructor, which is how
            // CreateDefaultConfiguration builds the localhost one.
            HostName = "localhost";
            Port = 4773;
            IterationTime = 45000;
            PerfMonIterationsBeforeFlush = 1440;
            InterceptorSelectTopCount = 10000;
            BamIterationTime = 1000;
            HostInstanceStatisticsReadInterval = 100;
            TopologyQueryInterval = 100;
            TopologyUpdateInterval = 300000;
            Password = new SecurePassword();
            Token = new SecurePassword();
            WatchBizTalkHostEnvironment = true;
        }
        /// <summary>
        /// Not written to the file. ReadFromXml sets it from the path the file was read from, and
        /// Save writes to it.
        /// </summary>
        [XmlIgnore]
        public string ConfigPath { get; private set; }
        public string HostName { get; set; }
        public Guid EnvironmentId { get; set; }
        public int Port { get; set; }
        public string BizTalkGroupName { get; set; }
        public Guid? BizTalkId { get; set; }
        public int BamIterationTime { get; set; }
        public string UserName { get; set; }
        public SecurePassword Password { get; set; }
        public SecurePassword Token { get; set; }
        public long SystemId { get; set; }
        public int HostInstanceStatisticsReadInterval { get; set; }
        public int InterceptorSelectTopCount { get; set; }
        public int IterationTime { get; set; }
        public int PerfMonIterationsBeforeFlush { get; set; }
        public int TopologyQueryInterval { get; set; }
        public int TopologyUpdateInterval { get; set; }
        public bool WatchBizTalkHostEnvironment { get; set; }

        /// <summary>
        /// Never returns an empty array: when no file yields a configuration, the single element is
        /// the default localhost configuration.
        /// </summary>
        public static AgentConfiguration[] Load(EventLog log)
        {
            var existingConfigurations = LoadExistingConfigurations(log);

            return existingConfigurations.Length > 0
                ? existingConfigurations
                : new[] { CreateDefaultConfiguration(log) };
        }

        public static AgentConfiguration ReadFromXml(string configPath, EventLog log)
        {
            // A missing file gives null, which LoadExistingConfigurations drops.
            if (!File.Exists(configPath)) return null;

            AgentConfiguration configuration = null;
            // Becomes true once deserialization succeeds, so the catch can tell a failed read from
            // a failed rewrite. After a failed read, configuration stays null and null is
            // returned; after a failed rewrite, the parsed configuration is still returned.
            var readOnly = false;

            try
            {
                // The bytes are read into memory so the file is closed before Save may recreate
                // it, and so the original can be compared with the reserialized form.
                using (var originalStream = new MemoryStream(File.ReadAllBytes(configPath)))
                {
                    var xmlSerializer = new XmlSerializer(typeof(AgentConfiguration));
                    configuration = (AgentConfiguration)xmlSerializer.Deserialize(originalStream);
                    configuration.ConfigPath = configPath;
                    readOnly = true;

                    using (var newStream = new MemoryStream())
                    {
                        var xmlNamespaces = new XmlSerializerNamespaces();
                        xmlNamespaces.Add("", "");

                        // Serialized with the same namespace setting Save uses, so a file last
                        // written by Save compares equal and is left untouched.
                        xmlSerializer.Serialize(newStream, configuration, xmlNamespaces);

                        // Identical bytes mean the file already has the form Save would produce;
                        // it is returned without writing.
                        if (CompareStreams(originalStream, newStream)) return configuration;

                        // The previous content is kept beside the file before it is overwritten.
                        // An older backup is deleted first because File.Copy without the overwrite
                        // flag fails when the target exists.
                        var backupPath = configPath + ".backup";

                        if (File.Exists(backupPath))
                        {
                            File.Delete(backupPath);
                        }

                        File.Copy(configPath, backupPath);

                        if (!configuration.Save())
                        {
                            throw new IOException("The configuration file could not be written.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (readOnly)
                {
                    LogError(log, $"Failed to rewrite a configuration file located at {configPath}{Environment.NewLine}The error:{Environment.NewLine}{e}");
                }
                else
                {
                    LogError(log, $"Failed to read a configuration file from {configPath}{Environment.NewLine}The error:{Environment.NewLine}{e}");
                }
            }

            return configuration;
        }

        /// <summary>
        /// Returns false instead of throwing on any failure, including a ConfigPath whose directory
        /// part is null.
        /// </summary>
        public bool Save()
        {
            try
            {
                var dirPath = Path.GetDirectoryName(ConfigPath);

                if (dirPath == null) return false;

                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // File.Create truncates an existing file, so the whole file is replaced.
                using (var fileStream = File.Create(ConfigPath))
                {
                    var xmlSerializer = new XmlSerializer(typeof(AgentConfiguration));
                    var xmlNamespaces = new XmlSerializerNamespaces();
                    xmlNamespaces.Add("", "");

                    xmlSerializer.Serialize(fileStream, this, xmlNamespaces);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool CheckFileExtension(string fileName)
        {
            var fileExtension = Path.GetExtension(fileName);

            // The match ignores case: settings.CONF matches but settings.conf.backup does not, so
            // the backups ReadFromXml makes are never loaded.
            return fileExtension != null && fileExtension.ToLowerInvariant() == ".conf";
        }

        /// <summary>
        /// Both streams are rewound first because Deserialize and Serialize leave them at their
        /// end. ReadByte returns -1 at end of stream, so the loop stops at the first differing byte
        /// or when both end together. Streams of different length end with -1 against a byte and
        /// compare unequal.
        /// </summary>
        private static bool CompareStreams(Stream stream1, Stream stream2)
        {
            stream1.Seek(0, SeekOrigin.Begin);
            stream2.Seek(0, SeekOrigin.Begin);

            int byte1, byte2;

            do
            {
                byte1 = stream1.ReadByte();
                byte2 = stream2.ReadByte();
            } while (byte1 == byte2 && byte1 != -1);

            return byte1 == byte2;
        }

        /// <summary>
        /// The configuration is returned whether or not it could be written, so the agent can still
        /// run on defaults. An existing localhost.conf that could not be read is left as it is.
        /// </summary>
        private static AgentConfiguration CreateDefaultConfiguration(EventLog log)
        {
            var configuration = new AgentConfiguration(Path.Combine(ConfigDirPath, "localhost.conf"));

            try
            {
                // A failed Save is turned into an exception so it is logged by the same catch as
                // other IO errors.
                if (!File.Exists(configuration.ConfigPath) && !configuration.Save())
                {
                    throw new IOException("The configuration file could not be written.");
                }
            }
            catch (Exception e)
            {
                LogError(log, $"Failed to create a configuration file in {ConfigDirPath}{Environment.NewLine}The error:{Environment.NewLine}{e}");
            }

            return configuration;
        }

        private static AgentConfiguration[] LoadExistingConfigurations(EventLog log)
        {
            try
            {
                // The folder is created so GetFiles does not throw on a first run.
                if (!Directory.Exists(ConfigDirPath))
                {
                    Directory.CreateDirectory(ConfigDirPath);
                }

                var configFiles = Directory.GetFiles(ConfigDirPath).Where(CheckFileExtension).ToList();
                // GetFiles returns full paths. Files that fail to parse come back null and are
                // dropped.
                return configFiles.Select(file => ReadFromXml(file, log)).Where(configuration => configuration != null).ToArray();
            }
            catch (Exception e)
            {
                LogError(log, $"An error occured during configuration loading:{Environment.NewLine}{e}");
                // An empty array here makes Load fall back to the default configuration.
                return new AgentConfiguration[0];
            }
        }

        private static void LogError(EventLog log, string message)
        {
            // Logging is skipped when no EventLog is given.
            if (log == null) return;

            // The lock serializes writes from threads that share one EventLog instance.
            lock (log)
            {
                log.WriteEntry(message, EventLogEntryType.Error);
            }
        }
    }
}
