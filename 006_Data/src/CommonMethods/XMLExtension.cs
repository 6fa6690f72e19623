/*
 * Reads and writes objects as XML through XmlSerializer and as JSON through Newtonsoft.Json or
 * System.Text.Json, mostly against file paths. Each method opens and closes its own reader, writer
 * or stream, and none keeps state between calls. SaveAsJsonToFile writes with System.Text.Json
 * while LoadFromJsonFile reads with Newtonsoft.Json, so a type saved and reloaded must suit both
 * libraries.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Xml.Schema;
using Data.VO.Store;

namespace Data.CommonMethods
{
    public static class XMLExtension
    {
        /// <summary>
        /// Convert xml text to specify object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns>specified object</returns>
        public static T Deserialize<T>(string path)
        {
            // T must be a type XmlSerializer can handle, public with a parameterless constructor;
            // the whole file is parsed and the result cast to T.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlReader reader = XmlReader.Create(path);
            object obj = serializer.Deserialize(reader);
            reader.Close();
            reader.Dispose();
            return (T)obj;
        }

        /// <summary>
        /// Serialize an object to xml in specific path
        /// </summary>
        public static void Serialize<T>(this T obj,string path)
        {
            try
            {

                /////For Testing Only
                var jsonFormated = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, settings: new JsonSerializerSettings()
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                    MaxDepth = 1,
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    ObjectCreationHandling = ObjectCreationHandling.Auto,
                    PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                });
                var decoded = JsonConvert.DeserializeObject<InvoiceVO>(jsonFormated);

                // An existing file at path is left as it is: the method returns without writing,
                // so it never overwrites.
                if (File.Exists(path))
                {
                    return;
                }
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                XmlWriter writer = XmlWriter.Create(path);
                serializer.Serialize(writer, obj);
                writer.Close();
                writer.Dispose();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public static string SerializeToJson<T>(this T obj, string path)
        {
            // PreserveReferencesHandling.Objects tags objects with $id and repeats them as $ref,
            // so an object reached twice is written once; IgnoreAndPopulate drops members holding
            // their default value.
            var data = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, settings: new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                MaxDepth = 7,
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                Formatting=Newtonsoft.Json.Formatting.Indented,
                ContractResolver=new NHibernateContractResolver()
            });
            return data;
        }
        public static string SerializeExistingObjectToJson<T>(this T obj, string path)
        {
            // Newtonsoft defaults apart from indentation, so no reference tracking: a reference
            // loop in obj makes serialization throw.
            var data = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented);
            return data;
        }
        public static T DeserializeFromJson<T>(string path)
        {
            T obj;
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    using XmlReader reader = XmlReader.Create(path);
                    var content = streamReader.ReadToEnd();
                    path = null;
                     obj = JsonConvert.DeserializeObject<T>(content);
                }
            }
            return obj;
            
        }

        public static void SaveAsJsonToFile<T>(this T obj, string path) where T : class
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Path must not be null or whitespace.", nameof(path));

            // Ensure directory exists
            string directory = Path.GetDirectoryName(path);
            // Path.GetDirectoryName gives an empty string for a bare file name, so nothing is
            // created and the file lands in the working directory; otherwise missing folders,
            // nested ones included, are created.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Serialize and write to file with UTF-8 encoding (default)
            string json = System.Text.Json.JsonSerializer.Serialize(obj, new System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true
            });

            // WriteAllText replaces any existing file.
            File.WriteAllText(path, json);
        }

        /// <summary>
        /// A missing file gives null rather than an exception; otherwise the text is read with
        /// sharing allowed and parsed by Newtonsoft.Json.
        /// </summary>
        public static T LoadFromJsonFile<T>(string path) where T : class
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Path must not be null or whitespace.", nameof(path));

            if (!File.Exists(path))
                return default;

            using FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using StreamReader reader = new StreamReader(fileStream);

            string json = reader.ReadToEnd();
            return JsonConvert.DeserializeObject<T>(json);
        }
        /// <summary>
        /// The receiver is ignored and a new object comes back, so the caller must use the return
        /// value; obj is not filled in.
        /// </summary>
        public static T LoadFromJsonFile<T>(this T obj, string path) where T : class
        {
            return LoadFromJsonFile<T>(path);

        }

    }
}
