/*
 * Carries one input event: whether it came from a key or a click, plus the command kind, key code
 * and result. All are set by the constructor and stay writable afterwards.
 */
namespace com.garvilin.WeatherTyping.viewmodel
{
    public class InputCommand
    {
        public InputCommand(CommandType type, CommandItem.Kind item, int key, CommandItem.Result result)
        {
            this.Type = type;
            this.Item = item;
            this.Key = key;
            this.Result = result;
        }
        public enum CommandType
        {
            key,
            click
        }

        public CommandType Type { get; set; }
        public CommandItem.Kind Item { get; set; }
        public int Key { get; set; }
        public CommandItem.Result Result { get; set; }
    }
}
