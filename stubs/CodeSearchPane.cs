// Stand-in for the code-search wizard's WPF pane (BELMEVELEspressoCodeSearchWizard.CodeSearchPane),
// which belongs to another program and is not rebuilt here: a box for the code and an Insert
// button that raises InsertCode with the box's text as the event's source. Code only, no XAML.
using System.Windows;
using System.Windows.Controls;

namespace BELMEVELEspressoCodeSearchWizard
{
    public class CodeSearchPane : UserControl
    {
        public static readonly RoutedEvent InsertCodeEvent = EventManager.RegisterRoutedEvent(
            "InsertCode", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CodeSearchPane));

        public event RoutedEventHandler InsertCode
        {
            add { AddHandler(InsertCodeEvent, value); }
            remove { RemoveHandler(InsertCodeEvent, value); }
        }

        public CodeSearchPane()
        {
            var codeBox = new TextBox { AcceptsReturn = true };
            var insertButton = new Button { Content = "Insert" };
            insertButton.Click += (sender, e) => RaiseEvent(new RoutedEventArgs(InsertCodeEvent, codeBox.Text));

            var panel = new DockPanel();
            DockPanel.SetDock(insertButton, Dock.Bottom);
            panel.Children.Add(insertButton);
            panel.Children.Add(codeBox);
            Content = panel;
        }
    }
}
