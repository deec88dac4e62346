/*
 * Pairs a display label with a default flag; ToString returns just the label.
 */
#nullable enable

namespace com.garvilin.WeatherTyping.model
{
    public class Status
    {
        public string? Label { get; set; }
        public bool IsDefault { get; set; }

        public override string ToString()
        {
            return Label!;
        }
    }
}
