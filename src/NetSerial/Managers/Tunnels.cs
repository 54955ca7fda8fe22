/*
 * Keeps the bindable list of tunnels and saves it as JSON; each tunnel relays bytes from a TCP
 * server to side A of a com0com virtual serial port pair. Every tunnel has its own thread running
 * CicloTunnel. Tunnels restored by the constructor reuse their saved pair number, while tunnels
 * from AddTunnel first create a fresh pair and only then join the list. The thread loops until it
 * sees the tunnel's ToDelete flag, reconnecting after errors and forwarding data while Play is
 * set. Worker threads post list and spinner changes to the WPF dispatcher but write Tunnel flags
 * directly.
 */
using NetSerial.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Com0Com.CSharp;

namespace NetSerial.Managers
{
    class Tunnels : INotifyPropertyChanged
    {

        // Properties for Binding ------------------------------------------------------------------------------------------
        private ObservableCollection<Tunnel> _tunnels;
        /// <summary>
        /// Made visible while a worker thread looks for or creates its port pair, and hidden again
        /// once it has one or gives up.
        /// </summary>
        private Visibility _spinner;
        /// <summary>
        /// Catalog of selectable systems filled by init; a tunnel's TCP port is derived from its
        /// system's Id.
        /// </summary>
        private ObservableCollection<CarSystem> _systems;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        public void PublicNotify(string str)
        {
            NotifyPropertyChanged(str);
        }

        // Tunnels Array()
        public ObservableCollection<Tunnel> tunnels
        {
            get => _tunnels;
            set
            {
                _tunnels = value;
                NotifyPropertyChanged("tunnels");
            }
        }

        public Visibility spinner
        {
            get => this._spinner;
            set
            {
                this._spinner = value;
                NotifyPropertyChanged("spinner");
            }
        }

         public ObservableCollection<CarSystem> systems
        {
            get => _systems;
            set
            {
                _systems = value;
                NotifyPropertyChanged("systems");
            }
        }


        // Com0Com Setup C helper
        Com0Com.CSharp.Com0ComSetupCFacade SetupCFacade = new Com0Com.CSharp.Com0ComSetupCFacade(@"C:\Program Files (x86)\com0com\setupc.exe");

        /// <summary>
        /// The worker threads started here post to Application.Current.Dispatcher, so an
        /// Application must already exist. Restored tunnels come back with Play false, so their
        /// threads connect but forward nothing until PlayStopTunnel turns them on.
        /// </summary>
        public Tunnels()
        {
            this.spinner = Visibility.Hidden;
            this.tunnels = new ObservableCollection<Tunnel>();
            this.systems = new ObservableCollection<CarSystem>();

            tunnels = ReadList();

            foreach (Tunnel t in tunnels)
            {
                // The foreach variable is fresh on each iteration, so each thread gets its own
                // tunnel; true makes CicloTunnel reuse the saved pair instead of creating one.
                Thread thNew = new Thread(() => CicloTunnel(t, true));
                thNew.Start();
            }
        }

        /// <summary>
        /// Fills systems with 139 entries: 20 WR ids 2001–2020, 20 EU ids 1–20 and 99 MKII ids
        /// 3001–3099. Calling it again appends duplicates.
        /// </summary>
        public void init()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                spinner = Visibility.Hidden;
            }), DispatcherPriority.Send);

            foreach (int indice in Enumerable.Range(2001, 20))
            {
                systems.Add(new CarSystem { Id = indice, Name = "WR System " + indice.ToString().PadLeft(4, '0') });
            }
            foreach (int indice in Enumerable.Range(1, 20))
            {
                systems.Add(new CarSystem { Id = indice, Name = "EU System " + indice.ToString().PadLeft(4, '0') });
            }
            foreach (int indice in Enumerable.Range(3001, 99))
            {
                // MKII names subtract 3000 from the id, so id 3007 shows as "MKII System 0007"
                // while its port is 50000 + 3007 = 53007.
                systems.Add(new CarSystem { Id = indice, Name = "MKII System " + (indice - 3000).ToString().PadLeft(4, '0') });
            }


            NotifyPropertyChanged("tunnels");
            NotifyPropertyChanged("systems");
        }

        /// <summary>
        /// Play is set before the thread starts, so a new tunnel forwards as soon as it connects.
        /// t.System must be set because CicloTunnel derives the port from it, and t joins the list
        /// only after its pair exists.
        /// </summary>
        public void AddTunnel(Tunnel t)
        {

            t.Play = true;

            Thread thNew = new Thread(() => CicloTunnel(t, false));
            thNew.Start();
        }

        /// <summary>
        /// Deletes the com0com pair of each listed tunnel but leaves the list, the file and the
        /// running threads as they are.
        /// </summary>
        public void RemoveAll()
        {
            foreach (var t in tunnels)
            {
                SetupCFacade.DeletePortPair(t.PairNum);
            }
        }

        /// <summary>
        /// Posted to the dispatcher and matched by PairNum, so any Tunnel instance with the same
        /// pair number toggles the listed one; First throws if none matches. A running thread
        /// notices Play going false only after its next received byte or its 40 s wait timeout.
        /// </summary>
        public void PlayStopTunnel(Tunnel t)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var tun = tunnels.First(tt => tt.PairNum == t.PairNum);

                // Play Stop
                tun.Play = !tunnels.First(tt => tt.PairNum == t.PairNum).Play;

                NotifyPropertyChanged("tunnels");
            }), DispatcherPriority.Send);
        }


        /// <summary>
        /// old chooses between reusing t.PairNum for restored tunnels and creating a new pair for
        /// added ones. The method then runs the relay loop on the calling thread until ToDelete is
        /// seen, and finally deletes the pair and removes t from the list.
        /// </summary>
        private void CicloTunnel(Tunnel t, bool old)
        {
            string ipAddress = "203.0.113.10";
            // Each system gets its own port: system Id 7 connects to 50007, and Id 2001 to 52001.
            int port = 50000 + t.System.Id;
            int timeoutMult = 0;
            int timeoutInt = 400; // 400 * 100ms = 40s

            CrossoverPortPair pp = null;

            // Safe Section------ Create Pair BEGIN

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                spinner = Visibility.Visible;
            }), DispatcherPriority.Send);



            if (old == false)
            {
                while (true)
                {
                    string name1 = "";
                    string name2 = "";

                    // Including COM1..........COM99
                    for (int i = 99; i > 0; i--)
                    {
                        // Free names are taken from opposite ends: name1 is the highest free COMn
                        // scanning down from 99, and name2 is the lowest free one scanning up from
                        // 1 that differs from name1. With COM1–COM3 busy, the pair would be COM99
                        // and COM4.
                        if (SetupCFacade.BusyName("COM" + i.ToString()) == false)
                        {
                            name1 = "COM" + i.ToString();
                            break;
                        }
                    }
                    // If no COM name is free, the spinner is hidden, the thread ends and no tunnel
                    // is added.
                    if (name1 == "")
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            spinner = Visibility.Hidden;
                        }), DispatcherPriority.Send);
                        return;// something went wrong
                    }

                    for (int i = 1; i < 100; i++)
                    {
                        if (SetupCFacade.BusyName("COM" + i.ToString()) == false && "COM" + i.ToString() != name1)
                        {
                            name2 = "COM" + i.ToString();
                            break;
                        }
                    }
                    if (name2 == "")
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            spinner = Visibility.Hidden;
                        }), DispatcherPriority.Send);
                        return; // something went wrong
                    }

                    // The pair list is read again after creation so that pp carries the names
                    // com0com actually reports; First throws if the new pair number is not found.
                    CrossoverPortPair pp2 = SetupCFacade.CreateHiddenPortPair(name1, name2);
                    pp = SetupCFacade.GetCrossoverPortPairs().First(p => p.PairNumber == pp2.PairNumber);

                    if (pp.PortNameB != "COM#")
                    {
                        break;
                    }
                    else
                    { // se il nome porta B è COM# allora la porta è usata da un'applicazione e non quindi utilizzata dal processo
                        // Deleting the pair sends the while loop round again to pick fresh names.
                        SetupCFacade.DeletePortPair(pp.PairNumber);
                    }

                }
            }
            else
            {
                // A tunnel whose saved pair is no longer in the com0com list, e.g. after RemoveAll,
                // is dropped from the list and the file, as a deleted one is.
                pp = SetupCFacade.GetCrossoverPortPairs().FirstOrDefault(p => p.PairNumber == t.PairNum);
                if (pp == null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tunnels.Remove(t);
                        NotifyPropertyChanged("tunnels");
                        spinner = Visibility.Hidden;
                        WriteList();
                    }), DispatcherPriority.Send);
                    return;
                }
            }

            // Safe Section------ Create Pair END

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                spinner = Visibility.Hidden;
            }), DispatcherPriority.Send);


            // From here t mirrors its pair; host and port are rewritten on every start, so edits
            // to them in the saved file do not last.
            t.PairNum = pp.PairNumber;
            t.PairPortA = pp.PortNameA;
            t.PairPortB = pp.PortNameB;
            t.TcpIp = ipAddress;
            t.TcpPort = port;
            t.Receiving = false;

            if (old == false)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tunnels.Add(t);
                    NotifyPropertyChanged("tunnels");
                    WriteList();
                }), DispatcherPriority.Send);
            }

            // The relay writes to side A at 115200 baud, with 8 data bits, no parity, one stop bit
            // and no handshake.
            var sPort = new SerialPort(pp.PortNameA);
            sPort.BaudRate = 115200;
            sPort.Parity = Parity.None;
            sPort.StopBits = StopBits.One;
            sPort.DataBits = 8;
            sPort.Handshake = Handshake.None;

            IPAddress addr = IPAddress.Parse(ipAddress);
            IPEndPoint endpoint = new IPEndPoint(addr, port);
            Socket sock = null;

            byte[] buffer = new byte[1];


            // Ciclo Tunnel Continuously until not ToDelete
            while (true)
            {
                //Delete Signal
                if (t.ToDelete)
                {
                    // ToDelete is read only here, at the top of a connect pass, so while Play
                    // stays true and data keeps arriving the thread never reaches this check.
                    t.Receiving = false;
                    break;
                }

                try
                {

                    // A new socket is made on each pass, so Connected is always false and the
                    // connect block always runs.
                    sock = new Socket(addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    // create the socket object
                    if (sock.Connected == false)
                    {

                        sock.Blocking = true;
                        sock.ReceiveBufferSize = 640000;
                        // A blocking Receive waits at most 40 000 ms; the polling loop below means
                        // Receive is only called when at least one byte is available.
                        sock.ReceiveTimeout = 40000;
                        sock.Connect(endpoint);
                    }

                    if (sPort.IsOpen == false)
                    {
                        sPort.Open();
                    }


                    // Play is checked once per byte; if it is already false, the pass goes
                    // straight to the cleanup below, so a stopped tunnel reconnects about every 8
                    // s.
                    while (t.Play)
                    { //Play Stop Signal

                        timeoutMult = 0;
                        // Traced: after 101 empty polls (just over 10 s) Receiving drops to false;
                        // after 401 polls (about 40 s) the thread sleeps 5 s and throws
                        // SocketException to force a reconnect.
                        while (sock.Available == 0)
                        {
                            Thread.Sleep(100);

                            timeoutMult++;


                            if (timeoutMult > 100) // Applico Low light alert
                                t.Receiving = false;


                            if (timeoutMult > timeoutInt)
                            { // Applico Low light alert

                                timeoutMult = 0;
                                t.Receiving = false;
                                Thread.Sleep(5000);
                                throw new SocketException();
                            }

                        }

                        sock.Receive(buffer, 1, 0);
                        t.Receiving = true;
                        t.Received++;

                        sPort.Write(buffer, 0, 1);

                    }
                }
                catch (SocketException e)
                {
                    // Socket errors, including the forced timeout and a failed Connect, close both
                    // ends and wait 8 s. The common cleanup below then waits another 8 s, so a
                    // timed-out tunnel retries after roughly 40 + 5 + 8 + 8 = 61 s.
                    try
                    {
                        try
                        {
                            sock.Shutdown(SocketShutdown.Both);
                            t.Receiving = false;
                            if (sock.Connected)
                                sock.Close();
                        }
                        catch (Exception ee)
                        {}
                    }
                    finally
                    {
                        sock.Dispose();
                        sPort.Close();
                        Thread.Sleep(8000);
                    }
                }
                catch (TimeoutException e)
                {

                    try
                    {
                        try
                        {
                            sock.Shutdown(SocketShutdown.Both);
                            t.Receiving = false;
                            if (sock.Connected)
                                sock.Close();
                        }
                        catch (Exception ee)
                        {}
                    }
                    finally
                    {
                        sock.Dispose();
                        sPort.Close();
                        Thread.Sleep(8000);
                    }
                }
                catch (Exception e)
                {}

                //Cleanup if Socket/Port is left behind
                try
                {
                    // Runs after every pass, whatever ended it; shutting down a socket already
                    // disposed above throws and is swallowed, and Dispose and Close are simply
                    // called again.
                    try
                    {
                        sock.Shutdown(SocketShutdown.Both);
                        t.Receiving = false;
                        if (sock.Connected)
                            sock.Close();
                    }
                    catch (Exception ee)
                    {}
                }
                finally
                {
                    sock.Dispose();
                    sPort.Close();
                    Thread.Sleep(8000);
                }


            }

            //Closing and unloading
            SetupCFacade.DeletePortPair(pp.PairNumber);

            // Reached only through ToDelete: the pair is deleted first, then the dispatcher
            // removes t and rewrites the file without it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                tunnels.Remove(t);
                NotifyPropertyChanged("tunnels");
                spinner = Visibility.Hidden;
                WriteList();
            }), DispatcherPriority.Send);
        }

        // Managing Write and Read config file
        private static string basePathConfig = @".\Config";
        /// <summary>
        /// Overwrites .\Config\config.nssl, relative to the current working directory, with the
        /// whole collection; the Config folder must already exist. Runtime fields such as Play and
        /// Received are written too, but ReadList resets them.
        /// </summary>
        public void WriteList()
        {
            string fileConfig = basePathConfig + @"\config.nssl";

            using (StreamWriter sw = new StreamWriter(File.Open(fileConfig, FileMode.Create, FileAccess.Write)))
            {

                string json = JsonSerializer.Serialize(tunnels);
                sw.Write(json + " ");
                sw.Close();
            }

        }

        /// <summary>
        /// Returns an empty collection when the file is missing or holds invalid JSON, so startup
        /// restores nothing rather than failing.
        /// </summary>
        public ObservableCollection<Tunnel> ReadList()
        {
            ObservableCollection<Tunnel> config = null;
            string fileConfig = basePathConfig + @"\config.nssl";

            if (!File.Exists(fileConfig))
            { return new ObservableCollection<Tunnel>(); }

            using (StreamReader sr = new StreamReader(File.Open(fileConfig, FileMode.Open, FileAccess.Read)))
            {
                string json = sr.ReadToEnd();

                try
                {
                    config = (ObservableCollection<Tunnel>)JsonSerializer.Deserialize(json, typeof(ObservableCollection<Tunnel>));
                }
                catch (Exception e)
                {
                    config = new ObservableCollection<Tunnel>();
                }
                finally
                {
                    sr.Close();
                }
            }

            // Restored tunnels start stopped, not marked for deletion and with zeroed counters,
            // whatever was saved.
            foreach (Tunnel t in config)
            {
                //Ensuring propeties reset
                t.ToDelete = false;
                t.Received = 0;
                t.Receiving = false;
                t.Play = false;
            }

            return config;
        }


    }
}
