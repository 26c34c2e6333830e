// Stand-in for the update web service (updates.example/updater.asmx) that ToyChart's CheckUpdate calls:
// GetSerialNumber answers a serial number made from the version and e-mail, LogActivity an empty message (no newer version).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace YahooStandIn
{
    public class UpdateService
    {
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public static SiteAnswer Answer(string path, string body)
        {
            if (path != "/updater.asmx" || body.Length == 0)
                return SiteAnswer.NotFound();
            XElement call = XDocument.Parse(body).Root.Element(soap + "Body").Elements().First();
            string[] arguments = call.Elements().Select(e => e.Value).ToArray();

            string result;
            switch (call.Name.LocalName)
            {
                case "GetSerialNumber":
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", arguments)));
                        result = "SD-" + BitConverter.ToString(hash, 0, 6).Replace("-", "");
                    }
                    break;
                // LogActivity answers an empty result for any serial number and version, so the
                // client is never told of a newer version.
                case "LogActivity":
                    result = string.Empty;
                    break;
                default:
                    return SiteAnswer.NotFound();
            }

            XNamespace service = call.Name.Namespace;
            XDocument response = new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap.NamespaceName),
                new XElement(soap + "Body", new XElement(service + (call.Name.LocalName + "Response"),
                    new XElement(service + (call.Name.LocalName + "Result"), result)))));
            return SiteAnswer.Ok("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + response.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
        }
    }
}
