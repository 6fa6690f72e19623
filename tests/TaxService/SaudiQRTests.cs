/*
 * Checks the Base64 text that SaudiQR.ConvertToQR builds by reading it back as tag-length-value
 * records and comparing tags, values and rounding.
 */
using System.Text;
using TaxService.SaudiTax;

namespace Tests.TaxService;

public class SaudiQRTests
{
    static List<(int Tag, string Value)> ReadTlv(string base64)
    {
        var bytes = Convert.FromBase64String(base64);
        var tags = new List<(int, string)>();
        for (int i = 0; i < bytes.Length;)
        {
            // Each record is a tag byte, then a length byte counting UTF-8 bytes, not characters,
            // then the value. The index then advances past all 2 + length bytes.
            int tag = bytes[i], length = bytes[i + 1];
            tags.Add((tag, Encoding.UTF8.GetString(bytes, i + 2, length)));
            i += 2 + length;
        }
        return tags;
    }

    [Fact]
    public void ConvertToQR_writes_the_five_tags_in_order()
    {
        // 115.5 must come out as "115.50" and 15.066 as "15.07", two decimals each, with the time
        // written with a trailing Z.
        var qr = new SaudiQR().ConvertToQR("شركة المثال", "300000000000003", new DateTime(2024, 5, 1, 9, 30, 15), 115.5m, 15.066m);

        Assert.Equal(new[]
        {
            (1, "شركة المثال"), (2, "300000000000003"), (3, "2024-05-01T09:30:15Z"), (4, "115.50"), (5, "15.07")
        }, ReadTlv(qr));
    }

    [Fact]
    public void ConvertToQR_takes_the_time_of_day_from_invoiceTime()
    {
        // The date comes from the fourth argument and the time of day from invoiceTime, and its
        // 300 milliseconds are dropped.
        var qr = new SaudiQR().ConvertToQR("Seller", "3001", new DateTime(2024, 5, 1), 10m, 1.5m, new DateTime(1999, 1, 1, 17, 45, 5, 300));

        Assert.Equal("2024-05-01T17:45:05Z", ReadTlv(qr)[2].Value);
    }

    /// <summary>
    /// Each row changes one input of an otherwise passing call: an empty seller, the year 1999 or a
    /// total of 0.
    /// </summary>
    [Theory]
    [InlineData("", 2024, 10)]
    [InlineData("Seller", 1999, 10)]
    [InlineData("Seller", 2024, 0)]
    public void ConvertToQR_answers_empty_on_input_its_validation_refuses(string seller, int year, int total)
    {
        Assert.Equal("", new SaudiQR().ConvertToQR(seller, "3001", new DateTime(year, 1, 1), total, 1m));
    }
}
