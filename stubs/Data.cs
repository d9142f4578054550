// Stand-in for Microsoft Dynamics AX 2012 R3 CU10's channel database: one JSON file, named by the connection string.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Dynamics.Commerce.Runtime.Configuration;
using Microsoft.Dynamics.Commerce.Runtime.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Dynamics.Commerce.Runtime.Data
{
    public class CommerceRuntimeConfiguration
    {
        /// <summary>
        /// This stub ignores the section and keeps only the connection string, which is a JSON file
        /// path; the Commerce Runtime's own configuration also draws its settings from the section.
        /// </summary>
        public CommerceRuntimeConfiguration(CommerceRuntimeSection section, string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal string ConnectionString { get; }
    }

    /// <summary>The channel database: the online channel, its categories and catalogs, and what was published of them.</summary>
    internal class ChannelDatabase
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
            SerializationBinder = new AttributeValueKindBinder()
        };

        private string _path;

        public OnlineChannel OnlineChannel { get; set; }

        public List<Category> Categories { get; set; } = new List<Category>();

        public Dictionary<long, IEnumerable<AttributeCategory>> CategoriesAttributes { get; set; } = new Dictionary<long, IEnumerable<AttributeCategory>>();

        public List<ChannelCatalog> Catalogs { get; set; } = new List<ChannelCatalog>();

        public List<ListingIdentity> PublishedListings { get; set; } = new List<ListingIdentity>();

        public List<ListingPublishStatus> ListingStatuses { get; set; } = new List<ListingPublishStatus>();

        /// <summary>Opens the file that the connection string names; a relative path is taken from the program's folder.</summary>
        public static ChannelDatabase Open(string connectionString)
        {
            var path = Path.Combine(AppContext.BaseDirectory, connectionString);
            var database = JsonConvert.DeserializeObject<ChannelDatabase>(File.ReadAllText(path), Settings);
            database._path = path;
            return database;
        }

        public OnlineChannel GetOnlineChannel(long channelId)
        {
            if (OnlineChannel == null || OnlineChannel.RecordId != channelId)
            {
                throw new InvalidOperationException($"The channel database has no online channel with record id {channelId}.");
            }

            return OnlineChannel;
        }

        public void Save()
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(this, Settings));
        }

        /// <summary>Names an attribute value's kind in the file by its class name, and reads only those kinds back.</summary>
        private class AttributeValueKindBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName)
            {
                var type = typeof(AttributeValueBase).Assembly.GetType(typeof(AttributeValueBase).Namespace + "." + typeName);
                if (type == null || !typeof(AttributeValueBase).IsAssignableFrom(type))
                {
                    throw new JsonSerializationException($"Unknown attribute value kind {typeName}.");
                }

                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.Name;
            }
        }
    }

    internal class ChannelCatalog
    {
        public long RecordId { get; set; }

        public List<Product> Products { get; set; } = new List<Product>();
    }
}
