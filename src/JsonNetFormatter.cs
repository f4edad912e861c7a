using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization.Formatters;

namespace Autodesk.RevitServer.Enterprise.Authorization.ClientServer
{
    /// <summary>
    /// Singleton type for creating the JSON Content instance.
    /// </summary>
    public class JsonNetFormatter : MediaTypeFormatter
    {
        // Singleton instance
        static JsonNetFormatter mFormatter;
        /// <summary>
        /// Created on first access; every caller shares the same Settings and KnownTypes.
        /// </summary>
        public static JsonNetFormatter Instance
        {
            get
            {
                if (mFormatter == null)
                    mFormatter = new JsonNetFormatter();

                return mFormatter;
            }
        }

        /// <summary>
        /// A private instance constructor
        /// </summary>
        private JsonNetFormatter()
        {
            Settings = new JsonSerializerSettings();
            // Null properties are left out of the written JSON.
            Settings.NullValueHandling = NullValueHandling.Ignore;
            // Writes the assembly name without its version, so a $type still binds when assembly
            // versions differ.
            Settings.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
            // Every object gets a $type when written, and $type is honoured when read, which is
            // why reading goes through the binder below.
            Settings.TypeNameHandling = TypeNameHandling.Objects;
            KnownTypes = new List<Type>();
            // The binder keeps this same list instance, so types added to KnownTypes later still
            // apply; the private setter keeps the list from being replaced.
            Settings.SerializationBinder = new KnownTypesBinder(KnownTypes);

            // Dates are written in ISO 8601 form.
            Settings.Converters.Add(new IsoDateTimeConverter());
            // only application/json is supported.
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
        }

        public JsonSerializerSettings Settings { get; private set; }

        /// <summary>The only types that a $type read from JSON may name; the caller adds its own.</summary>
        public List<Type> KnownTypes { get; private set; }

        /// <summary>Serializes the specified System.Object and writes to a new JSON formatted string</summary>
        public string Serialize(object o)
        {
            return JsonConvert.SerializeObject(o, Settings);
        }

        public object Deserialize(Type type, Stream stream)
        {
            // The reader is not disposed, so the underlying stream is left open for its owner.
            StreamReader sr = new StreamReader(stream);
            JsonReader reader = new JsonTextReader(sr);

            JsonSerializer serializer = JsonSerializer.Create(Settings);
            return serializer.Deserialize(reader, type);
        }

        public T Deserialize<T>(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            JsonReader reader = new JsonTextReader(sr);

            JsonSerializer serializer = JsonSerializer.Create(Settings);
            return serializer.Deserialize<T>(reader);
        }

        /// <summary>
        /// In our specific use case the attribute is not a part of a class hierarchy
        /// so we can tell the serializer that we can write all types.
        /// </summary>
        public override bool CanWriteType(Type type)
        {
            // Any type is accepted here; reading still fails for a $type outside KnownTypes.
            return true;
        }

        /// <summary>
        /// In our specific use case the attribute is not a part of a class hierarchy
        /// so we can tell the serializer that we can read all types.
        /// </summary>
        public override bool CanReadType(Type type)
        {
            return true;
        }
        /// <summary>
        /// Functionality to deserialize the observer structure from the stream
        /// </summary>
        /// <param name="type">The expect return type of the object on the stream</param>
        /// <param name="readStream">The stream that returns us our serialized object we desire</param>
        /// <param name="content">The content of our http request</param>
        /// <returns>returns a task that will return us our de-serialized object</returns>
        public override System.Threading.Tasks.Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            // Deserialization runs on a thread-pool task, so its exceptions surface through the
            // returned task.
            return System.Threading.Tasks.Task<object>.Factory.StartNew(() => { return Deserialize(type, readStream); });
        }
        /// <summary>
        /// Functionality to serialize the observer structure for the stream
        /// </summary>
        /// <param name="type">The type of the object being serialized</param>
        /// <param name="value">The object being serialized</param>
        /// <param name="writeStream">The stream that returns us our </param>
        /// <param name="content">The content of our http request</param>
        /// <param name="transportContext">Additional http transport context the serializer can use</param>
        /// <returns>returns a task that will do our serialize operation</returns>
        public override System.Threading.Tasks.Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, System.Net.TransportContext transportContext)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The whole document is built in memory first; GetBytes adds no byte order mark.
                byte[] buf = Encoding.UTF8.GetBytes(Serialize(value));
                writeStream.Write(buf, 0, buf.Length);
                // Flushing ensures the bytes reach the stream before the task completes.
                writeStream.Flush();
            });
        }

        /// <summary>
        /// Binds a $type only to one of the known types, so the JSON cannot choose any other type to create.
        /// </summary>
        class KnownTypesBinder : DefaultSerializationBinder
        {
            readonly List<Type> mKnownTypes;

            public KnownTypesBinder(List<Type> knownTypes)
            {
                mKnownTypes = knownTypes;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The base resolves the name first; a resolved type is still rejected unless it is
                // in the known list.
                Type type = base.BindToType(assemblyName, typeName);
                if (!mKnownTypes.Contains(type))
                    throw new JsonSerializationException("Type " + typeName + " is not a known type.");

                return type;
            }
        }
    }
}
