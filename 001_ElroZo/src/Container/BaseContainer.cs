namespace ElroZo.Container;

public abstract class BaseContainer
{
    /// <summary>
    /// A random non-negative value drawn once per unit, so every read of the same unit agrees.
    /// </summary>
    public int Id { get; } = GetId();

    public string Description { get; set; } = "";

    public string CountryOfOrigin { get; set; } = "";

    public abstract float Fee();

    private static int GetId()
    {
        return Random.Shared.Next();
    }
}
