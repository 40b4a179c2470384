/*
 * Bundles a button's caption, brushes, enabled flag and font size as bindable properties, each
 * raising PropertyChanged through Set only when its value changes.
 */
using System.Windows.Media;

namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// What a start button shows; the process controls bind their buttons to it.
    /// </summary>
    public class RunButtonAttributeNotify : NotifyPropertyBase
    {
        private string titleName;
        private Brush background;
        private Brush foreground;
        private bool enable;
        /// <summary>
        /// Starts at 12 without raising PropertyChanged; the other fields start null or false, so a
        /// fresh button is disabled until Enable is set.
        /// </summary>
        private double fontSize = 12;

        public string TitleName { get { return titleName; } set { Set(ref titleName, value); } }

        public Brush Background { get { return background; } set { Set(ref background, value); } }

        public Brush Foreground { get { return foreground; } set { Set(ref foreground, value); } }

        public bool Enable { get { return enable; } set { Set(ref enable, value); } }

        public double FontSize { get { return fontSize; } set { Set(ref fontSize, value); } }
    }
}
