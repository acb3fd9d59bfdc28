namespace ElroZo.Container;

public class FullContainer : BaseContainer
{
    public int Weight { get; set; } = 0;

    public bool IsRefrigerated { get; set; } = false;

    public override float Fee()
    {
        const int StepSize = 100;

        // Weight / StepSize is integer division, so only whole hundreds count: a weight of 250
        // gives 1500 + 2 * 1.014 = 1502.028.
        return 1500 + (Weight / StepSize) * 1.014f;
    }
}
