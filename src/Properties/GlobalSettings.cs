using System.ComponentModel;

namespace CyroRio.Properties
{
    /// <summary>
    /// One shared object for the map scale, so that every palette hears when it changes.
    /// </summary>
    public sealed class GlobalSettings : INotifyPropertyChanged
    {
        public static readonly GlobalSettings Instance = new GlobalSettings();

        public event PropertyChangedEventHandler PropertyChanged;

        private GlobalSettings()
        {
        }

        /// <summary>
        /// The saved map scale (Settings.Default.CurrentMapScale). Setting it saves the settings
        /// and raises PropertyChanged("CurrentScale").
        /// </summary>
        public double CurrentScale
        {
            get { return Settings.Default.CurrentMapScale; }
            set
            {
                Settings.Default.CurrentMapScale = value;
                Settings.Default.Save();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentScale"));
            }
        }
    }
}
