namespace ElroZo.Container;

public abstract class BaseContainer
{
    /// <summary>
    /// Every read of Id draws a fresh random value and nothing is stored, so two reads of the same
    /// unit differ.
    /// </summary>
    public int Id => GetId();

    public string Description { get; set; } = "";

    public string CountryOfOrigin { get; set; } = "";

    public abstract float Fee();

    private int GetId()
    {
        return (int)Random.Shared.NextInt64();
    }
}
