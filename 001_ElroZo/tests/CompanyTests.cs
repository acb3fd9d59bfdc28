/*
 * Unit tests for Company reports: one checks the plain report's per-unit lines and its per-country
 * counts, and the other checks that the readable report comes out the same on repeated calls.
 */
namespace ElroZo.Tests;

using ElroZo.Container;

public class CompanyTests
{
    [Fact]
    public void GenerateReportListsEachUnitThenCountsPerExactCountry()
    {
        Company company = new();
        company.Add(new HalfContainer { CountryOfOrigin = "NL", Volume = 399 });
        company.Add(new QuarterContainer { CountryOfOrigin = "nl" });
        company.Add(new FullContainer { CountryOfOrigin = "NL", Weight = 250 });

        // Country counts are case-sensitive, so "NL" and "nl" are counted apart, listed in order
        // of first appearance.
        Assert.Equal(
            "ElroZo.Container.HalfContainer NL 803\n" +
            "ElroZo.Container.QuarterContainer nl 400\n" +
            "ElroZo.Container.FullContainer NL 1502\n" +
            "NL 2\n" +
            "nl 1\n",
            company.GenerateReport());
    }

    [Fact]
    public void GenerateReadableReportKeepsEachUnitsId()
    {
        Company company = new();
        company.Add(new QuarterContainer());

        Assert.Equal(company.GenerateReadableReport(), company.GenerateReadableReport());
    }
}
