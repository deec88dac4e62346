using System.Collections.Generic;

namespace com.garvilin.Common.DI
{
    /// <summary>
    /// The platform's keyboard: a buffer of key events that the host fills and the game drains,
    /// and the software keyboard's state.
    /// </summary>
    public interface IKeyboard
    {
        void AddKeys(CommonNative.KeyData key);
        IEnumerable<CommonNative.KeyData> GetKeys();
        KeyboardMode KeyboardMode { get; set; }
        bool IsShowKeyboard { get; set; }
        void ClearComposite();
        void Backspace();
        void OnFocus(bool isFocus);
        bool IsExistPhysical { get; }
        void StartMonitor();
        void EndMonitor();
    }
}
