using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;

namespace OPC.AutoWeighingSystem.Business.WinForm
{
    /// <summary>
    /// Shown when the PLC pauses a mixer: continue, skip or cancel the running step. Closing only
    /// hides the window, as the process controls show and close it again and again.
    /// </summary>
    public class HighMixerPause : Window
    {
        /// <summary>
        /// Gets the window's mixer kind; true hides the window.
        /// </summary>
        public delegate bool WindowEventArgs(object EventArgs);

        public event WindowEventArgs Continue;

        public event WindowEventArgs Skip;

        public event WindowEventArgs Cancel;

        private readonly SystemEnum.HighProcessTypeEnum highProcessType;

        public HighMixerPause(string title, SystemEnum.HighProcessTypeEnum highProcessType, SystemSetting systemSetting)
        {
            this.highProcessType = highProcessType;
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(20) };
            buttons.Children.Add(PauseButton("继续", () => Continue));
            buttons.Children.Add(PauseButton("跳过", () => Skip));
            buttons.Children.Add(PauseButton("取消", () => Cancel));
            Content = buttons;
        }

        private Button PauseButton(string text, System.Func<WindowEventArgs> handler)
        {
            Button button = new Button { Content = text, MinWidth = 100, Margin = new Thickness(10), Padding = new Thickness(10) };
            button.Click += (sender, e) =>
            {
                WindowEventArgs raise = handler();
                if (raise != null && raise(highProcessType)) Hide();
            };
            return button;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel = true;
            Hide();
        }
    }
}
