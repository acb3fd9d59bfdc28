namespace ElroZo.Container;

public class HalfContainer : BaseContainer
{
    public int Volume { get; set; } = 0;

    public override float Fee()
    {
        const int StepSize = 100;

        // Volume / StepSize is integer division: a volume of 399 gives 800 + 3 * 1.014 = 803.042.
        // Volumes below 100 add nothing.
        return 800 + (Volume / StepSize) * 1.014f;
    }
}
