/*
 * Holds one tunnel's settings and state for the window to bind to. Play, Receiving and Received
 * raise PropertyChanged on every set, even when the value is unchanged, so bound controls refresh.
 * The other properties raise nothing, so the window sees their changes only when it reads them
 * again.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NetSerial.Models
{
    /// <summary>
    /// One system's stream forwarded into a com0com pair. The worker thread changes Play,
    /// Receiving and Received while the window shows them.
    /// </summary>
    public class Tunnel : INotifyPropertyChanged
    {
        private bool _play;
        private bool _receiving;
        private long _received;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null check skips raising the event when nothing is subscribed.
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        public CarSystem System { get; set; }
        public int PairNum { get; set; }
        public string PairPortA { get; set; }
        public string PairPortB { get; set; }
        public string TcpIp { get; set; }
        public int TcpPort { get; set; }
        /// <summary>
        /// The window's Delete button sets this flag, and setting it raises no change event.
        /// </summary>
        public bool ToDelete { get; set; }

        public bool Play
        {
            get => this._play;
            set
            {
                this._play = value;
                // The explicit name is the same one CallerMemberName would supply, so renaming the
                // property means changing this string as well.
                NotifyPropertyChanged("Play");
            }
        }

        public bool Receiving
        {
            get => this._receiving;
            set
            {
                this._receiving = value;
                NotifyPropertyChanged("Receiving");
            }
        }

        public long Received
        {
            get => this._received;
            set
            {
                this._received = value;
                NotifyPropertyChanged("Received");
            }
        }
    }
}
