using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Ats.Model
{
    /// <summary>
    /// The base of every model that goes over the wire. Its payload fields are named by the
    /// service and its callers, so they are kept here by name: a request carries what its caller
    /// put in, and a reply or push keeps what the service sent.
    /// </summary>
    public class BaseModel
    {
        [JsonExtensionData]
        [XmlIgnore]
        public IDictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();
    }
}
