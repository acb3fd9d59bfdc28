/*
 * A container kind with no measured size, whose fee is always the fixed 1692.72.
 */
namespace ElroZo.Container {
    public class QuarterContainer : BaseContainer {
        private const float FixedFee = 1_692.72f;

        public QuarterContainer(string description, string countryOfOrigin) 
            : base(description, countryOfOrigin) {
        }

        public override float Fee() => FixedFee;
    }
}
