/*
 * Flat-rate container whose fee is always 400, whatever it holds.
 */
namespace ElroZo.Container;

public class QuarterContainer : BaseContainer
{
    public override float Fee()
    {
        return 400;
    }
}
