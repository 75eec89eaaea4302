using System.IO;
using System.Xml.Serialization;
using Ats.Model;

namespace Ats.Foundation.Utils
{
    public delegate void OnDataDel(object o);

    public static class XmlHelper
    {
        public static T DeXmlSerialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

namespace Ats.Foundation.Utils.Filter
{
    /// <summary>
    /// A step the library's caller hands in through Filters; each push passes through it.
    /// </summary>
    public interface IFilter
    {
        object Filter(object o);
    }
}

namespace Ats.Foundation.Common.FxOptionPricing.Model
{
    public class TRFXOParam : BaseModel
    {
    }

    public class TRFXOResult : BaseModel
    {
    }
}
