/*
 * A weight-priced container whose Weight setter rejects values outside 0 to 20000 kg and whose fee
 * adds a surcharge when refrigerated.
 */
using ElroZo.Exception;

namespace ElroZo.Container {
    public class FullContainer : BaseContainer {
        private const float FeePerKg = 0.91f;
        private const float FridgePercentage = 0.08f;
        private const int MaxWeight = 20000;
        private int weight;
        
        public int Weight {
            get => weight;
            // Bounds are checked on every assignment, and a rejected value leaves the previous
            // weight in place.
            set {
                if (value < 0)
                    throw new InvalidInputException("Weight cannot be negative");
                if (value > MaxWeight)
                    throw new WeightExceededException($"Weight cannot exceed {MaxWeight}kg");
                weight = value;
            }
        }
        
        public bool IsRefrigerated { get; set; }

        public FullContainer(string description, string countryOfOrigin) 
            : base(description, countryOfOrigin) {
        }

        /// <summary>
        /// Weight times 0.91, plus 8% of that if refrigerated: 1000 kg gives 910, or 982.80 when
        /// refrigerated.
        /// </summary>
        public override float Fee() {
            var fee = Weight * FeePerKg;
            if (IsRefrigerated)
                fee += fee * FridgePercentage;
            return fee;
        }
    }
}
