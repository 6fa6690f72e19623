using System.Text.Json.Serialization;
namespace Business.UAETax.MimeRia.Models;

/// <summary>
/// Serialized by name, e.g. "TL", and not by number.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RegistrationType
{
    TL,     // Trade Licence
    EID,    // Emirates ID
    PAS,    // Passport
    CD      // Commercial Details
}
