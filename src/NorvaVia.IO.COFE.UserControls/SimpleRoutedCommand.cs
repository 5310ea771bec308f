using System;
using System.Windows;
using System.Windows.Input;

namespace NorvaVia.IO.COFE.UserControls
{
    /// <summary>
    /// A routed command with its handlers as delegates: Register binds it (and a gesture) on an
    /// element, RegisterClass on every element of a type. With no CanExecuteDelegate it can always run.
    /// </summary>
    public class SimpleRoutedCommand
    {
        public SimpleRoutedCommand() : this(new RoutedUICommand()) { }

        public SimpleRoutedCommand(RoutedUICommand command)
        {
            RoutedCommand = command;
        }

        public RoutedUICommand RoutedCommand { get; private set; }
        public Func<object, bool> CanExecuteDelegate { get; set; }
        public Action<object> ExecuteDelegate { get; set; }

        private CommandBinding newBinding()
        {
            return new CommandBinding(RoutedCommand,
                (s, e) => { if (ExecuteDelegate != null) ExecuteDelegate(e.Parameter); e.Handled = true; },
                (s, e) => { e.CanExecute = CanExecuteDelegate == null || CanExecuteDelegate(e.Parameter); e.Handled = true; });
        }

        public static void Register(UIElement element, SimpleRoutedCommand command)
        {
            element.CommandBindings.Add(command.newBinding());
        }

        public static void Register(UIElement element, SimpleRoutedCommand command, InputGesture gesture)
        {
            Register(element, command);
            element.InputBindings.Add(new InputBinding(command.RoutedCommand, gesture));
        }

        public static void RegisterClass(Type type, SimpleRoutedCommand command)
        {
            CommandManager.RegisterClassCommandBinding(type, command.newBinding());
        }
    }
}
