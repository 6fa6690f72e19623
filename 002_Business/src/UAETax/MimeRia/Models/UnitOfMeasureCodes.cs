using System.ComponentModel;
using System.Text.Json.Serialization;
namespace Business.UAETax.MimeRia.Models;

/// <summary>
/// Serialized by member name, so renaming a member changes the code sent on the wire. Description
/// holds the display text only. PC, C62 and H87 all stand for a piece but are separate codes.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum UnitOfMeasureCodes
{
    [Description("Each")]
    EA,         // Each
    [Description("Piece")]
    PC,         // Piece (مع Alt: H87)
    [Description("Hour")]
    HR,         // Hour
    [Description("Hour (Alternate)")]
    HUR,        // Alternate for Hour
    [Description("Kilogram")]
    KG,         // Kilogram
    [Description("Liter")]
    LTR,        // Liter
    [Description("Meter")]
    MTR,        // Meter
    [Description("Day")]
    DAY,        // Day
    [Description("Pack")]
    PK,         // Pack
    [Description("Box")]
    BX,         // Box
    [Description("Set")]
    SET,        // Set
    [Description("Metric Ton")]
    TNE,        // Metric Ton
    [Description("Piece (C62)")]
    C62,        // Piece (للـ Credit Note claims)
    [Description("Piece/Unit (Peppol)")]
    H87         // Peppol code for Piece
}
