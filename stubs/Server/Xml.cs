// Stand-in for the game's server: XML helpers, URL coding and the error codes of its answers.
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

static class Xml
{
    // <error code="N"/> codes of the stand-in.
    public const int ErrUnknownPath = 2, ErrSession = 3, ErrLogon = 4, ErrLoginTaken = 5, ErrBadRequest = 6,
        ErrNotFound = 7, ErrTableKey = 8, ErrTableRefused = 9;

    public static XElement Parse(string text)
    {
        try { return XDocument.Parse(text).Root; } catch (XmlException) { return null; }
    }

    public static XElement El(string name, params (string, object)[] attrs) =>
        new(name, attrs.Select(a => new XAttribute(a.Item1, a.Item2 ?? "")));

    public static XElement Ok(params object[] content) => new("ok", content);
    public static XElement Error(int code) => El("error", ("code", code));

    // Attribute of a child element, e.g. A(cmd, "user", "login") for LGData's "user.login".
    public static string A(XElement e, string node, string attr) => (string)e?.Element(node)?.Attribute(attr);
    public static string Dec(XElement e, string node, string attr) => A(e, node, attr) is string v ? Uri.UnescapeDataString(v) : null;
    public static string Enc(string v) => Uri.EscapeDataString(v ?? "");

    public static string Hex(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
}
