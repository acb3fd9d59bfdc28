/*
 * A volume-priced container whose Volume setter accepts only 0 to 40 m³ and whose fee grows
 * linearly with volume.
 */
using ElroZo.Exception;

namespace ElroZo.Container {
    public class HalfContainer : BaseContainer {
        private const float FeePerM3 = 19.37f;
        private const int MaxVolume = 40;
        private int volume;

        public int Volume {
            get => volume;
            set {
                if (value < 0)
                    throw new InvalidInputException("Volume cannot be negative");
                if (value > MaxVolume)
                    throw new VolumeExceededException($"Volume cannot exceed {MaxVolume}m³");
                volume = value;
            }
        }

        public HalfContainer(string description, string countryOfOrigin) 
            : base(description, countryOfOrigin) {
        }

        /// <summary>
        /// Volume times 19.37, so 10 m³ gives 193.70 and the 40 m³ maximum gives 774.80.
        /// </summary>
        public override float Fee() => Volume * FeePerM3;
    }
}
