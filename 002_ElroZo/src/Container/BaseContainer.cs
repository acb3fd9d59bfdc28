/*
 * Gives every container kind an auto-assigned Id and text fields, while subclasses define Fee.
 */
namespace ElroZo.Container {
    public abstract class BaseContainer {
        /// <summary>
        /// Static, so one counter serves all kinds: the first container gets 1000 and the next gets
        /// 1001.
        /// </summary>
        private static int idCount = 1000;

        public int Id { get; }
        public string Description { get; set; }
        public string CountryOfOrigin { get; set; }

        protected BaseContainer(string description, string countryOfOrigin) {
            Id = idCount++;
            Description = description;
            CountryOfOrigin = countryOfOrigin;
        }

        public abstract float Fee();
    }
}
