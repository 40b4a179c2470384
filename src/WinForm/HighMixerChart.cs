/*
 * Opens a window that, once ChartRun starts its one-second DispatcherTimer, reads the shared
 * MixerRealTimeParameterNotify and work order on each tick. It keeps the last 600 temperature and
 * current pairs and redraws a red and a blue polyline on a 600 by 300 canvas, each series scaled
 * to its own largest value. Ticks run on the window's dispatcher thread, so the sample list needs
 * no lock. Closing stops the timer and hides the window, keeping the instance and its samples.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.PropertyUI;

namespace OPC.AutoWeighingSystem.Business.WinForm
{
    /// <summary>
    /// Plots a mixer's live temperature (red) and current (blue) once a second after ChartRun,
    /// titled with the order and batch. Closing only hides the window.
    /// </summary>
    public class HighMixerChart : Window
    {
        /// <summary>
        /// Serves as both the sample cap and the canvas width, so each sample gets one pixel
        /// column; at one tick a second the plot spans the last 600 seconds.
        /// </summary>
        private const int MaxSamples = 600;
        private readonly MixerRealTimeParameterNotify realTimeParameter;
        private readonly CustomModel.WorkOrderModel workOrder;
        private readonly string title;
        private readonly List<Point> samples = new List<Point>();
        private readonly Polyline temperatureLine = new Polyline { Stroke = Brushes.Red, StrokeThickness = 1.5 };
        private readonly Polyline currentLine = new Polyline { Stroke = Brushes.Blue, StrokeThickness = 1.5 };
        private readonly TextBlock legend = new TextBlock { Margin = new Thickness(5) };
        private readonly Canvas canvas = new Canvas { Width = MaxSamples, Height = 300, Background = Brushes.White, ClipToBounds = true };
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public HighMixerChart(SystemSetting systemSetting, MixerRealTimeParameterNotify realTimeParameter, CustomModel.WorkOrderModel workOrder, string title)
        {
            this.realTimeParameter = realTimeParameter;
            this.workOrder = workOrder;
            this.title = title;
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            canvas.Children.Add(temperatureLine);
            canvas.Children.Add(currentLine);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(legend, Dock.Top);
            panel.Children.Add(legend);
            panel.Children.Add(canvas);
            Content = panel;
            timer.Tick += (sender, e) => Sample();
        }

        /// <summary>
        /// Starts sampling the live values.
        /// </summary>
        public void ChartRun()
        {
            timer.Start();
        }

        private void Sample()
        {
            // Rebuilt from the constructor's title on every tick, so the order number and batch
            // are appended once rather than piling up.
            Title = string.Format("{0} {1} / {2}", title, workOrder.WorkOrderNo, workOrder.CurrentBatch);
            legend.Text = string.Format("T {0} / I {1} / t {2}", realTimeParameter.Temperature, realTimeParameter.Current, realTimeParameter.Time);
            // X carries temperature and Y carries current; they are the two series' values, not
            // screen coordinates.
            samples.Add(new Point((double)realTimeParameter.Temperature, (double)realTimeParameter.Current));
            // The 601st sample drops the oldest, so once the canvas is full the lines scroll left.
            if (samples.Count > MaxSamples) samples.RemoveAt(0);
            Plot(temperatureLine, samples.Select(s => s.X).ToList());
            Plot(currentLine, samples.Select(s => s.Y).ToList());
        }

        /// <summary>
        /// One point a sample, scaled so the largest value reaches the top.
        /// </summary>
        private void Plot(Polyline line, List<double> values)
        {
            // The floor of 1 keeps an all-zero series from dividing by zero and stops small values
            // from being stretched to full height. For example, values 0 and 0.5 give max 1 and y
            // 300 and 150, while 20 and 80 give max 80 and y 225 and 0. The list is never empty
            // here because Sample adds a sample before plotting.
            double max = Math.Max(1, values.Max());
            line.Points = new PointCollection(values.Select((v, i) => new Point(i, canvas.Height - v / max * canvas.Height)));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Cancelling keeps the window alive, so ChartRun on the same instance restarts the
            // timer with the old samples still in place.
            e.Cancel = true;
            timer.Stop();
            Hide();
        }
    }
}
