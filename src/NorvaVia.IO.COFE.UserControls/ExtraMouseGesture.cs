using System.Windows.Input;

namespace NorvaVia.UserControls
{
    /// <summary>
    /// The extra mouse buttons: back (XButton1) and forward (XButton2).
    /// </summary>
    public enum ExtraMouseAction { BackwardClick, ForwardClick }

    /// <summary>
    /// An input gesture for a click of an extra mouse button (MouseGesture knows only the usual ones).
    /// </summary>
    public class ExtraMouseGesture : InputGesture
    {
        public ExtraMouseGesture(ExtraMouseAction action)
        {
            Action = action;
        }

        public ExtraMouseAction Action { get; private set; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            MouseButtonEventArgs args = inputEventArgs as MouseButtonEventArgs;
            return args != null && args.ButtonState == MouseButtonState.Pressed &&
                args.ChangedButton == (Action == ExtraMouseAction.BackwardClick ? MouseButton.XButton1 : MouseButton.XButton2);
        }
    }
}
