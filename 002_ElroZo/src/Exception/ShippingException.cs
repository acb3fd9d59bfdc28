/*
 * ShippingException carries the message, and three subclasses distinguish exceeded weight,
 * exceeded volume and invalid input, so callers can catch all of them through the base type.
 */
namespace ElroZo.Exception {
    public class ShippingException : System.Exception {
        public ShippingException(string message) : base(message) { }
    }

    public class WeightExceededException : ShippingException {
        public WeightExceededException(string message) : base(message) { }
    }

    public class VolumeExceededException : ShippingException {
        public VolumeExceededException(string message) : base(message) { }
    }

    public class InvalidInputException : ShippingException {
        public InvalidInputException(string message) : base(message) { }
    }
}
