/*
 * A labelled status with a default flag. It displays as its label, or null if none is set.
 */
namespace com.garvilin.WeatherTyping.model {
    public class Status {
        public string Label {
            get;
            set;
        }

        public bool IsDefault {
            get;
            set;
        }

        public override string ToString() {
            return Label;
        }
    }
}
