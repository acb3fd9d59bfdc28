/*
 * Collects containers in memory and builds two text reports from them. Each report lists every
 * container's type, origin country and fee truncated to whole units, then how many containers came
 * from each country. Containers come in only through Add and are read only by the report methods.
 * GenerateReadableReport also includes Id and Description, one field per line, with a blank line
 * between containers.
 */
namespace ElroZo;

using ElroZo.Container;

public class Company
{
    private List<BaseContainer> containers = [];

    public void Add(BaseContainer container)
    {
        containers.Add(container);
    }

    public string GenerateReport()
    {
        string report = "";

        Dictionary<string, int> count = [];
        foreach (BaseContainer container in containers)
        {
            // GetType() prints the full type name, such as ElroZo.Container.HalfContainer, and the
            // int cast drops the fraction, so a fee of 803.042 shows as 803.
            report += $"{container.GetType()} {container.CountryOfOrigin} {(int)container.Fee()}\n";

            // Countries are counted by exact string, so "NL" and "nl" get separate lines, and an
            // empty country is counted under the empty key.
            if(count.ContainsKey(container.CountryOfOrigin))
                count[container.CountryOfOrigin]++;
            else
                count[container.CountryOfOrigin] = 1;
        }

        foreach (var countryCount in count)
        {
            report += $"{countryCount.Key} {countryCount.Value}\n";
        }

        return report;
    }

    public string GenerateReadableReport()
    {
        string report = "";

        Dictionary<string, int> count = [];
        foreach (BaseContainer container in containers)
        {
            report += $"{container.GetType()}\n";
            report += $"  {container.Id}\n";
            report += $"  {container.Description}\n";
            report += $"  {container.CountryOfOrigin}\n";
            report += $"  {(int)container.Fee()}\n";
            report += "\n";

            if(count.ContainsKey(container.CountryOfOrigin))
                count[container.CountryOfOrigin]++;
            else
                count[container.CountryOfOrigin] = 1;
        }

        foreach (var countryCount in count)
        {
            report += $"{countryCount.Key} {countryCount.Value}\n";
        }

        return report;
    }
}
