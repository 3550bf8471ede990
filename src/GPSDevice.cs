/*
 * Reads NMEA text lines from a serial GPS receiver, parses the GPRMC, GPGSV, GPGSA and GPGGA
 * sentence kinds, keeps the latest navigation state and raises an event for each value that
 * changes. Connect opens the port, attaches the DataReceived handler and starts a background loop.
 * The serial handler only moves whole lines into a synchronized queue. The loop dequeues each line
 * and hands it to the processor for its sentence type, which compares the parsed values with the
 * stored fields, updates them and then raises events through the On* methods. GPRMC and GPGGA
 * share the fix flag and the position. Disconnect closes the port; the loop notices this and
 * resets all state.
 */
using GaiaExtender_GPS.Sentences;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GaiaExtender_GPS
{
    // Use the system serial ports:
    //http://www.packettrap.com/blog/post/2012/06/How-to-find-out-what-Serial-Port-your-USB-device-is-on.aspx

    // Check the port number:
    //http://answers.microsoft.com/en-us/windows/forum/windows_vista/phone-modem-options-com-ports-in-control-panel/01537afe-e5d9-4004-aa02-dd71131cbbad

    // Garmin 18x - LVC NMEA Protocol:
    // http://www8.garmin.com/support/pdf/NMEA_0183.pdf

    public class GPSDevice
    {
        /// <summary>
        /// Read timeout in milliseconds: ReadLine gives up after 30 seconds without a line ending,
        /// and the handler swallows the TimeoutException that results.
        /// </summary>
        const int READ_TIMEOUT = 30000;
        /// <summary>
        /// These defaults match the DefaultValue attributes below. They reach the port only when
        /// Connect copies them onto it.
        /// </summary>
        string m_PortName = "COM1";
        int m_BaudRate = 4800;
        /// <summary>
        /// Created on the first Connect and reused by later ones; null means Connect has never got
        /// past its checks.
        /// </summary>
        SerialPort m_Port;

        /// <summary>
        /// Hands lines from the serial port's event thread, which enqueues raw lines, to the
        /// processing thread, which dequeues them. The synchronized wrapper guards each single
        /// call, not a sequence of calls.
        /// </summary>
        Queue m_Sentences = Queue.Synchronized(new Queue());

        // Navigation data:
        bool m_IsFixed;
        /// <summary>
        /// Shared by GPRMC and GPGGA processing. Both compare against and overwrite the same
        /// latitude and longitude, so whichever sentence first reports a different position raises
        /// PositionChanged.
        /// </summary>
        Position m_Position = new Position();
        Speed m_Speed = new Speed();
        double m_Course;
        double m_Altitude;
        int m_NumberOfSatellitesInView;
        int m_NumberOfSatellitesUsed;

        /// <summary>
        /// Keyed by PRN, so a PRN appears at most once and the Satellites property lists them in
        /// ascending PRN order.
        /// </summary>
        SortedList<int, Satellite> m_Satellites = new SortedList<int, Satellite>();

        /// <summary>
        /// Buffers the sentences of one multi-sentence GPGSV group until the sentence whose number
        /// equals the group size arrives.
        /// </summary>
        Queue<GPGSVSentence> m_GPGSVSentences = new Queue<GPGSVSentence>();

        /// <summary>
        /// The three dilution values are updated only from valid GPGSA sentences and stay zero
        /// until the first one arrives.
        /// </summary>
        double m_PDOP;
        double m_HDOP;
        double m_VDOP;

        // Event handlers:
        event EventHandler<SentenceEventArgs> m_SentenceArrived;
        event EventHandler<SentenceParsedEventArgs> m_ValidSentence;
        event EventHandler<SentenceParsedEventArgs> m_InvalidSentence;
        event EventHandler<SentenceEventArgs> m_SentenceDiscarded;
        event EventHandler m_FixAcquired;
        event EventHandler m_FixLost;
        event EventHandler<PositionChangedEventArgs> m_PositionChanged;
        event EventHandler<SpeedChangedEventArgs> m_SpeedChanged;
        event EventHandler<CourseChangedEventArgs> m_CourseChanged;
        event EventHandler<AltitudeChangedEventArgs> m_AltitudeChanged;
        event EventHandler<NumberOfSatellitesChangedEventArgs> m_NumberOfSatellitesChanged;
        event EventHandler<SatelliteEventArgs> m_SatelliteAcquired;
        event EventHandler<SatelliteEventArgs> m_SatelliteChanged;
        event EventHandler<SatelliteEventArgs> m_SatelliteLost;
        event EventHandler<PDOPChangedEventArgs> m_PDOPChanged;
        event EventHandler<HDOPChangedEventArgs> m_HDOPChanged;
        event EventHandler<VDOPChangedEventArgs> m_VDOPChanged;

        #region Public Properties

        /// <summary>
        /// Only stored here; the open port is not touched. A null or empty name is accepted by the
        /// setter but makes Connect throw.
        /// </summary>
        [Description("Indicates COM Port to connect to the GPS Device.")]
        [DefaultValue("COM1")]
        [Category("(GaiaExtender_GPS)")]

        public string PortName
        {
            get { return this.m_PortName; }
            set
            {
                if (IsConnected)
                {
                    throw new InvalidOperationException("The device is connected. Cannot change port name.");
                }

                this.m_PortName = value;
            }
        }

        /// <summary>
        /// As with PortName, the value takes effect at the next Connect; zero or negative values
        /// are accepted here but rejected there.
        /// </summary>
        [DefaultValue(4800)]
        [Category("(GaiaExtender_GPS)")]
        [Description("Indicates the baud rate of the GPS Device.")]
        public int BaudRate
        {
            get { return this.m_BaudRate; }
            set
            {
                if (this.IsConnected)
                {
                    throw new InvalidOperationException("The device is connected. Cannot change baud rate.");
                }

                this.m_BaudRate = value;
            }
        }

        /// <summary>
        /// Reflects the most recent valid GPRMC or GPGGA sentence, whichever came last.
        /// </summary>
        [Browsable(false)]
        public bool IsFixed
        {
            get { return this.m_IsFixed; }
        }

        [Browsable(false)]
        public Position Position
        {
            get { return this.m_Position; }
        }

        [Browsable(false)]
        public Speed Speed
        {
            get { return this.m_Speed; }
        }

        [Browsable(false)]
        public ReadOnlyCollection<Satellite> Satellites
        {
            get
            {
                // Wraps the sorted list's values, so satellites come in ascending PRN order.
                return new ReadOnlyCollection<Satellite>(this.m_Satellites.Values);
            }
        }

        [Browsable(false)]
        public double Course
        {
            // Updated only from fixed GPRMC sentences; it keeps its last value when the fix is
            // lost.
            get { return this.m_Course; }
        }

        [Browsable(false)]
        public double Altitude
        {
            // Updated only from fixed GPGGA sentences; it keeps its last value when the fix is
            // lost.
            get { return this.m_Altitude; }
        }

        [Browsable(false)]
        public int NumberOfSatellitesInView
        {
            // Set from GPGSV sentences, which report it whether or not there is a fix.
            get { return this.m_NumberOfSatellitesInView; }
        }

        [Browsable(false)]
        public int NumberOfSatellitesUsed
        {
            // Set only from fixed GPGGA sentences.
            get { return this.m_NumberOfSatellitesUsed; }
        }

        [Browsable(false)]
        public double PDOP
        {
            get { return this.m_PDOP; }
        }

        [Browsable(false)]
        public double HDOP
        {
            get { return this.m_HDOP; }
        }

        [Browsable(false)]
        public double VDOP
        {
            get { return this.m_VDOP; }
        }

        [Browsable(false)]
        public bool IsConnected
        {
            get
            {
                // A port that was never created and a port that has been closed both count as
                // disconnected. The processing loop polls this property to decide when to stop.
                if (this.m_Port == null || !this.m_Port.IsOpen)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Each add and remove accessor is MethodImplOptions.Synchronized, which locks on this
        /// instance, so subscriptions made on several threads don't overwrite each other. The
        /// handlers themselves run on the processing thread without that lock.
        /// </summary>
        public event EventHandler<SentenceEventArgs> SentenceArrived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_SentenceArrived += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_SentenceArrived -= value; }
        }

        public event EventHandler<SentenceParsedEventArgs> ValidSentence
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_ValidSentence += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_ValidSentence -= value; }
        }

        public event EventHandler<SentenceParsedEventArgs> InvalidSentence
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_InvalidSentence += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_InvalidSentence -= value; }
        }

        public event EventHandler<SentenceEventArgs> SentenceDiscarded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_SentenceDiscarded += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_SentenceDiscarded -= value; }
        }

        public event EventHandler FixAcquired
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_FixAcquired += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_FixAcquired -= value; }
        }

        public event EventHandler FixLost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_FixLost += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_FixLost -= value; }
        }

        public event EventHandler<PositionChangedEventArgs> PositionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_PositionChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_PositionChanged -= value; }
        }

        public event EventHandler<SpeedChangedEventArgs> SpeedChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_SpeedChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_SpeedChanged -= value; }
        }

        public event EventHandler<CourseChangedEventArgs> CourseChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_CourseChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_CourseChanged -= value; }
        }

        public event EventHandler<AltitudeChangedEventArgs> AltitudeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_AltitudeChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_AltitudeChanged -= value; }
        }

        public event EventHandler<NumberOfSatellitesChangedEventArgs> NumberOfSatellitesChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_NumberOfSatellitesChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_NumberOfSatellitesChanged -= value; }
        }

        public event EventHandler<SatelliteEventArgs> SatelliteAcquired
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_SatelliteAcquired += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_SatelliteAcquired -= value; }
        }

        public event EventHandler<SatelliteEventArgs> SatelliteChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_SatelliteChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_SatelliteChanged -= value; }
        }

        public event EventHandler<SatelliteEventArgs> SatelliteLost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_SatelliteLost += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_SatelliteLost -= value; }
        }

        public event EventHandler<PDOPChangedEventArgs> PDOPChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_PDOPChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_PDOPChanged -= value; }
        }

        public event EventHandler<HDOPChangedEventArgs> HDOPChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_HDOPChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_HDOPChanged -= value; }
        }

        public event EventHandler<VDOPChangedEventArgs> VDOPChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_VDOPChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_VDOPChanged -= value; }
        }

        #endregion

        #region Connect/Disconect

        /// <summary>
        /// Checks the settings, configures the single SerialPort, opens it and starts the
        /// processing loop. It throws InvalidOperationException for an already open port, an empty
        /// name or a non-positive baud rate. Exceptions from Open propagate, and then no processing
        /// loop is started.
        /// </summary>
        public void Connect()
        {
            if (m_Port != null && m_Port.IsOpen)
            {
                throw new InvalidOperationException("The GPS Device is already connected!");
            }

            if (string.IsNullOrEmpty(m_PortName))
            {
                throw new InvalidOperationException("The PortName has to be a non-null non-zero length string!");
            }

            if (m_BaudRate <= 0)
            {
                throw new InvalidOperationException("The BaudRate has to be a valid integer greater than zero!");
            }

            // The port object is kept across Disconnect and Connect cycles rather than recreated.
            if (m_Port == null)
            {
                m_Port = new SerialPort();
            }

            // Reapplied on every Connect, because the setters only store the values in fields.
            m_Port.PortName = m_PortName;
            m_Port.BaudRate = m_BaudRate;
            m_Port.ReadTimeout = READ_TIMEOUT;

            // Connect adds this handler, first removing the one that a failed Open left, and
            // Disconnect removes it. This keeps exactly one handler on a reused port.
            m_Port.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            m_Port.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

            // Open must succeed before the loop starts. The loop runs only while IsConnected is
            // true, so starting it earlier would let it see a closed port, exit at once and clear
            // the data.
            m_Port.Open();


            // Start the background thread to parse the sentences and fire the events:
            MethodInvoker method = new MethodInvoker(ProcessSentence);
            // BeginInvoke on the delegate runs the parameterless ProcessSentence on a thread-pool
            // thread and returns at once. Every sentence and navigation event is raised on that
            // thread, so Windows Forms handlers need to marshal to the UI thread before touching
            // controls.
            method.BeginInvoke(null, null);
        }

        /// <summary>
        /// Throws when no port is open. It does not clear state itself. Closing the port makes
        /// IsConnected false, the processing loop exits at its next check and calls ClearData, so
        /// the properties can briefly show old values after this returns.
        /// </summary>
        public void Disconnect()
        {
            if (m_Port == null || !m_Port.IsOpen)
            {
                throw new InvalidOperationException("The GPS device is not connected!");
            }

            // Detaching before Close stops any further lines being enqueued for this connection.
            m_Port.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            
            m_Port.Close();
        }


        #endregion

        #region Raise Events

        /// <summary>
        /// Each On* method is virtual, so a derived class can act before or instead of calling the
        /// base. With no subscriber nothing happens. All of them are called from the processing
        /// thread.
        /// </summary>
        protected virtual void OnSentenceArrived(SentenceEventArgs e)
        {
            if (m_SentenceArrived != null)
            {
                m_SentenceArrived(this, e);
            }
        }

        protected virtual void OnValidSentence(SentenceParsedEventArgs e)
        {
            if (m_ValidSentence != null)
            {
                m_ValidSentence(this, e);
            }
        }

        protected virtual void OnInvalidSentence(SentenceParsedEventArgs e)
        {
            if (m_InvalidSentence != null)
            {
                m_InvalidSentence(this, e);
            }
        }

        protected virtual void OnSentenceDiscarded(SentenceEventArgs e)
        {
            if (m_SentenceDiscarded != null)
            {
                m_SentenceDiscarded(this, e);
            }
        }

        protected virtual void OnFixAcquired(EventArgs e)
        {
            if (m_FixAcquired != null)
            {
                m_FixAcquired(this, e);
            }
        }

        protected virtual void OnFixLost(EventArgs e)
        {
            if (m_FixLost != null)
            {
                m_FixLost(this, e);
            }
        }

        protected virtual void OnPositionChanged(PositionChangedEventArgs e)
        {
            if (m_PositionChanged != null)
            {
                m_PositionChanged(this, e);
            }
        }

        protected virtual void OnSpeedChanged(SpeedChangedEventArgs e)
        {
            if (m_SpeedChanged != null)
            {
                m_SpeedChanged(this, e);
            }
        }

        protected virtual void OnCourseChanged(CourseChangedEventArgs e)
        {
            if (m_CourseChanged != null)
            {
                m_CourseChanged(this, e);
            }
        }

        protected virtual void OnAltitudeChanged(AltitudeChangedEventArgs e)
        {
            if (m_AltitudeChanged != null)
            {
                m_AltitudeChanged(this, e);
            }
        }

        protected virtual void OnNumberOfSatellitesChanged(NumberOfSatellitesChangedEventArgs e)
        {

            if (m_NumberOfSatellitesChanged != null)
            {
                m_NumberOfSatellitesChanged(this, e);
            }
        }

        protected virtual void OnSatelliteAcquired(SatelliteEventArgs e)
        {
            if (m_SatelliteAcquired != null)
            {
                m_SatelliteAcquired(this, e);
            }
        }

        protected virtual void OnSatelliteChanged(SatelliteEventArgs e)
        {
            if (m_SatelliteChanged != null)
            {
                m_SatelliteChanged(this, e);
            }
        }

        protected virtual void OnSatelliteLost(SatelliteEventArgs e)
        {
            if (m_SatelliteLost != null)
            {
                m_SatelliteLost(this, e);
            }
        }

        protected virtual void OnPDOPChanged(PDOPChangedEventArgs e)
        {
            if (m_PDOPChanged != null)
            {
                m_PDOPChanged(this, e);
            }
        }

        protected virtual void OnHDOPChanged(HDOPChangedEventArgs e)
        {
            if (m_HDOPChanged != null)
            {
                m_HDOPChanged(this, e);
            }
        }

        protected virtual void OnVDOPChanged(VDOPChangedEventArgs e)
        {
            if (m_VDOPChanged != null)
            {
                m_VDOPChanged(this, e);
            }
        }

        #endregion

        #region Sentence Reception and Processing

        /// <summary>
        /// Runs on the thread SerialPort uses for DataReceived, not on the processing thread. It
        /// only moves lines into m_Sentences, so parsing and event handlers never hold up
        /// reception.
        /// </summary>
        void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Sometimes, partial sentences are received by the serial port thread.
            // Do not trim them, discard them on the processing thread:
            try
            {
                // The sender is the port that raised the event. Each ReadLine blocks until a line
                // ending arrives or ReadTimeout passes. Any exception, including a timeout or a
                // null sender, ends this pass and is swallowed by the empty catch.
                SerialPort port = sender as SerialPort;

                // Read until there is nothing left to read:
                while (port.BytesToRead > 0)
                {
                    // Read the sentence in full from the serial port:
                    string sentence = port.ReadLine();

                    // Put the sentence in the queue, and process it from the processing thread later:
                    m_Sentences.Enqueue(sentence);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resets every navigation field and both queues to their initial values, so a later
        /// Connect starts unfixed with no satellites. It raises no events, so subscribers get no
        /// FixLost or SatelliteLost for this reset.
        /// </summary>
        void ClearData()
        {
            this.m_Sentences.Clear();

            this.m_IsFixed = false;
            this.m_Position = new Position();
            this.m_Speed = new Speed();
            this.m_Course = 0;
            this.m_Altitude = 0;
            this.m_NumberOfSatellitesInView = 0;
            this.m_NumberOfSatellitesUsed = 0;
            this.m_Satellites.Clear();
            this.m_GPGSVSentences.Clear();
            this.m_PDOP = 0;
            this.m_HDOP = 0;
            this.m_VDOP = 0;
        }

        /// <summary>
        /// Body of the background thread. It polls the queue with no wait between checks until the
        /// port closes, then clears all state on this same thread.
        /// </summary>
        void ProcessSentence()
        {
            while (this.IsConnected)
            {
                // The Count check comes first because Dequeue on an empty Queue throws
                // InvalidOperationException.
                if (m_Sentences.Count > 0)
                {
                   
                    object nextsentence = m_Sentences.Dequeue();


                    // ToString returns the line that was enqueued; null entries are skipped.
                    if (nextsentence != null)
                       ProcessSentence(nextsentence.ToString());
                }
            }

            ClearData();
        }

        /// <summary>
        /// Raises SentenceArrived for each line. It then tests the sentence types in a fixed order,
        /// GPRMC, GPGSV, GPGSA, GPGGA, and passes the line to the first whose IsValidSentence
        /// accepts it. Lines no type accepts are reported through SentenceDiscarded. The catch
        /// swallows exceptions from parsing and from event handlers, so a throwing subscriber
        /// silently skips the rest of that line's processing, while the loop goes on with the next
        /// line.
        /// </summary>
        void ProcessSentence(string sentence)
        {
            try
            {
                OnSentenceArrived(new SentenceEventArgs(sentence));

                if (GPRMCSentence.IsValidSentence(sentence))
                {
                    ProcessGPRMCSentence(sentence);
                }
                else if (GPGSVSentence.IsValidSentence(sentence))
                {
                    ProcessGPGSVSentence(sentence);
                }
                else if (GPGSASentence.IsValidSentence(sentence))
                {
                    ProcessGPGSASentence(sentence);
                }
                else if (GPGGASentence.IsValidSentence(sentence))
                {
                    ProcessGPGGASentence(sentence);
                }
                else
                {
                    OnSentenceDiscarded(new SentenceEventArgs(sentence));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Invalid data raises InvalidSentence and changes nothing. Otherwise the fix, position,
        /// speed and course are all updated first and the events are raised afterwards, so handlers
        /// read consistent properties. For example, if the state is unfixed and a fixed sentence
        /// arrives at a new position, FixAcquired is raised and then PositionChanged.
        /// </summary>
        void ProcessGPRMCSentence(string sentence)
        {
            GPRMCSentence gprmcsentence = new GPRMCSentence(sentence);

            // If the sentence doesn't have valid data, return:
            if (!gprmcsentence.HasValidData)
            {
                OnInvalidSentence(new SentenceParsedEventArgs(gprmcsentence));
                return;
            }

            OnValidSentence(new SentenceParsedEventArgs(gprmcsentence));

            bool fixAcquired = false;
            bool fixLost = false;
            bool positionChanged = false;
            bool speedChanged = false;
            bool courseChanged = false;

            // If the device is fixed:
            if (gprmcsentence.IsFixed)
            {
                // Previously, the device wasn't fixed and now it is fixed. This is the acquisition of the fix.
                if (!this.m_IsFixed)
                {
                    fixAcquired = true;
                    this.m_IsFixed = true;
                }

                // Check if the position has changed:
                if (gprmcsentence.Latitude != this.m_Position.Latitude.DegreeDecimalMinutes ||
                    gprmcsentence.Longitude != this.m_Position.Longitude.DegreeDecimalMinutes ||
                    gprmcsentence.LatitudeDirection != this.m_Position.Latitude.Direction ||
                    gprmcsentence.LongitudeDirection != this.m_Position.Longitude.Direction)
                {
                    // If any of the four fields differs, all four are rewritten, so latitude and
                    // longitude always come from the same sentence.
                    positionChanged = true;

                    this.m_Position.Latitude.DegreeDecimalMinutes = gprmcsentence.Latitude;
                    this.m_Position.Latitude.Direction = gprmcsentence.LatitudeDirection;

                    this.m_Position.Longitude.DegreeDecimalMinutes = gprmcsentence.Longitude;
                    this.m_Position.Longitude.Direction = gprmcsentence.LongitudeDirection;
                }

                // Check if the speed has changed:
                if (gprmcsentence.Speed != this.m_Speed.Knots)
                {
                    speedChanged = true;

                    this.m_Speed.Knots = gprmcsentence.Speed;
                }

                // Check if the course has changed:
                if (gprmcsentence.Course != this.m_Course)
                {
                    courseChanged = true;

                    this.m_Course = gprmcsentence.Course;
                }
            }
            else
            {
                // Previously, the device was fixed and now it is not fixed. This is the loss of fix.
                if (this.m_IsFixed)
                {
                    // Position, speed and course keep their last values on fix loss; only IsFixed
                    // changes.
                    fixLost = true;
                    this.m_IsFixed = false;
                }
            }

            // Raise the events:
            if (fixAcquired)
            {
                // At most one of fixAcquired and fixLost is set in a single call, because they
                // come from opposite branches.
                OnFixAcquired(EventArgs.Empty);
            }
            if (fixLost)
            {
                OnFixLost(EventArgs.Empty);
            }
            if (positionChanged)
            {
                OnPositionChanged(new PositionChangedEventArgs(this.m_Position));
            }
            if (speedChanged)
            {
                OnSpeedChanged(new SpeedChangedEventArgs(this.m_Speed));
            }
            if (courseChanged)
            {
                OnCourseChanged(new CourseChangedEventArgs(this.m_Course));
            }
        }

        /// <summary>
        /// Sentences are queued until the one whose SentenceNumber equals NumberOfSentences
        /// arrives. For a group of three, sentences 1 and 2 return early, and on sentence 3 all
        /// three are processed in arrival order. A one-sentence group is processed at once. The
        /// completion test is the only check, so sentences left from a group whose last sentence
        /// never arrived are processed together with the next completed group.
        /// </summary>
        void ProcessGPGSVSentence(string sentence)
        {
            GPGSVSentence gpgsvsentence = new GPGSVSentence(sentence);

            // Keep a collection of GPGSV sentences, and process them when they are complete:
            this.m_GPGSVSentences.Enqueue(gpgsvsentence);

            // Wait for all of the GPGSV sentences to arrive.
            // Otherwise, SatelliteLost event will erroneously indicate that the satellite has been lost:
            if (gpgsvsentence.NumberOfSentences != gpgsvsentence.SentenceNumber)
            {
                return;
            }

            // Collects each PRN reported by a valid sentence of the group. A satellite listed only
            // in an invalid sentence counts as unseen and is removed below.
            Collection<int> prns = new Collection<int>();

            while (this.m_GPGSVSentences.Count > 0)
            {
                gpgsvsentence = this.m_GPGSVSentences.Dequeue();
             
                // Make sure the sentence has valid data before processing it:
                if (!gpgsvsentence.HasValidData)
                {
                    OnInvalidSentence(new SentenceParsedEventArgs(gpgsvsentence));
                    continue;
                }

                OnValidSentence(new SentenceParsedEventArgs(gpgsvsentence));

                bool numberOfSatellitesInViewChanged = false;


                // Check if number of satellites in view has changed:
                if (gpgsvsentence.NumberOfSatellitesInView != this.m_NumberOfSatellitesInView)
                {
                    // The in-view total is repeated in each sentence of a group, so usually only
                    // the first valid sentence changes it and the event fires once per group.
                    numberOfSatellitesInViewChanged = true;
                    this.m_NumberOfSatellitesInView = gpgsvsentence.NumberOfSatellitesInView;
                }

                if (gpgsvsentence.Satellites.Count > 0)
                {
                    // For each satellite, check if it has changed:
                    foreach (SatelliteInfo satelliteinfo in gpgsvsentence.Satellites)
                    {
                        prns.Add(satelliteinfo.PRN);

                        if (!this.m_Satellites.ContainsKey(satelliteinfo.PRN))
                        {
                            // A new PRN is added and reported as acquired. A known PRN raises
                            // SatelliteChanged only when Update returns true.
                            Satellite satellite = new Satellite(satelliteinfo);
                            this.m_Satellites.Add(satellite.PRN, satellite);
                            OnSatelliteAcquired(new SatelliteEventArgs(satellite));
                        }
                        else
                        {
                            Satellite satellite = this.m_Satellites[satelliteinfo.PRN];
                            if (satellite.Update(satelliteinfo))
                            {
                                OnSatelliteChanged(new SatelliteEventArgs(satellite));
                            }
                        }
                    }
                }

                if (numberOfSatellitesInViewChanged)
                {
                    // Carries both counts; the used count is the last one set by GPGGA processing.
                    OnNumberOfSatellitesChanged(new NumberOfSatellitesChangedEventArgs(m_NumberOfSatellitesInView, m_NumberOfSatellitesUsed));
                }
            }

            // Check whether any satellite in the collection has not been seen among the GPGSV sentences:
            if (this.m_Satellites.Count > 0)
            {
                // Loops over a copy, because removing from the SortedList while enumerating its
                // Values would throw.
                foreach (Satellite satellite in new List<Satellite>(this.m_Satellites.Values))
                {
                    if (!prns.Contains(satellite.PRN))
                    {
                        this.m_Satellites.Remove(satellite.PRN);
                        OnSatelliteLost(new SatelliteEventArgs(satellite));
                    }
                }
            }
        }

        /// <summary>
        /// Invalid data raises InvalidSentence and changes nothing. There is no fix check here. All
        /// three values are stored before any event fires, so a PDOPChanged handler already sees
        /// the new HDOP and VDOP through the properties. Events follow the order PDOP, HDOP, VDOP.
        /// </summary>
        void ProcessGPGSASentence(string sentence)
        {
            GPGSASentence gpgsasentence = new GPGSASentence(sentence);

            // If the sentence doesn't have valid data, return:
            if (!gpgsasentence.HasValidData)
            {
                OnInvalidSentence(new SentenceParsedEventArgs(gpgsasentence));
                return;
            }

            OnValidSentence(new SentenceParsedEventArgs(gpgsasentence));

            bool pdopChanged = false;
            bool hdopChanged = false;
            bool vdopChanged = false;

            if (this.m_PDOP != gpgsasentence.PDOP)
            {
                pdopChanged = true;
                this.m_PDOP = gpgsasentence.PDOP;
            }

            if (this.m_HDOP != gpgsasentence.HDOP)
            {
                hdopChanged = true;
                this.m_HDOP = gpgsasentence.HDOP;
            }

            if (this.m_VDOP != gpgsasentence.VDOP)
            {
                vdopChanged = true;
                this.m_VDOP = gpgsasentence.VDOP;
            }

            if (pdopChanged)
            {
                OnPDOPChanged(new PDOPChangedEventArgs(this.m_PDOP));
            }
            if (hdopChanged)
            {
                OnHDOPChanged(new HDOPChangedEventArgs(this.m_HDOP));
            }
            if (vdopChanged)
            {
                OnVDOPChanged(new VDOPChangedEventArgs(this.m_VDOP));
            }
        }

        /// <summary>
        /// Uses the same fix and position logic as GPRMC on the same fields, and adds altitude and
        /// satellites used; speed and course are left alone. Because the fix flag is shared, a
        /// fixed GPRMC followed by an unfixed GPGGA raises FixAcquired and then FixLost.
        /// </summary>
        void ProcessGPGGASentence(string sentence)
        {
            GPGGASentence gpggasentence = new GPGGASentence(sentence);

            // If the sentence doesn't have valid data, return:
            if (!gpggasentence.HasValidData)
            {
                OnInvalidSentence(new SentenceParsedEventArgs(gpggasentence));
                return;
            }

            OnValidSentence(new SentenceParsedEventArgs(gpggasentence));

            bool fixAcquired = false;
            bool fixLost = false;
            bool positionChanged = false;
            bool altitudeChanged = false;
            bool numberOfSatellitesUsedChanged = false;

            // If the device is fixed:
            if (gpggasentence.IsFixed)
            {
                // Previously, the device wasn't fixed and now it is fixed. This is the acquisition of the fix.
                if (!this.m_IsFixed)
                {
                    fixAcquired = true;
                    this.m_IsFixed = true;
                }

                // Check if the position has changed:
                if (gpggasentence.Latitude != this.m_Position.Latitude.DegreeDecimalMinutes ||
                    gpggasentence.Longitude != this.m_Position.Longitude.DegreeDecimalMinutes ||
                    gpggasentence.LatitudeDirection != this.m_Position.Latitude.Direction ||
                    gpggasentence.LongitudeDirection != this.m_Position.Longitude.Direction)
                {
                    // As in GPRMC processing, all four position fields are rewritten together.
                    positionChanged = true;

                    this.m_Position.Latitude.DegreeDecimalMinutes = gpggasentence.Latitude;
                    this.m_Position.Latitude.Direction = gpggasentence.LatitudeDirection;

                    this.m_Position.Longitude.DegreeDecimalMinutes = gpggasentence.Longitude;
                    this.m_Position.Longitude.Direction = gpggasentence.LongitudeDirection;
                }

                if (gpggasentence.Altitude != this.m_Altitude)
                {
                    altitudeChanged = true;
                    this.m_Altitude = gpggasentence.Altitude;
                }

                // Updated only while fixed, so after fix loss the property keeps the last count
                // reported with a fix.
                if (gpggasentence.NumberOfSatellitesUsed != this.m_NumberOfSatellitesUsed)
                {
                    numberOfSatellitesUsedChanged = true;
                    this.m_NumberOfSatellitesUsed = gpggasentence.NumberOfSatellitesUsed;
                }
            }
            else
            {
                // Previously, the device was fixed and now it is not fixed. This is the loss of fix.
                if (this.m_IsFixed)
                {
                    fixLost = true;
                    this.m_IsFixed = false;
                }
            }

            // Raise the events:
            if (fixAcquired)
            {
                OnFixAcquired(EventArgs.Empty);
            }
            if (fixLost)
            {
                OnFixLost(EventArgs.Empty);
            }
            if (positionChanged)
            {
                OnPositionChanged(new PositionChangedEventArgs(this.m_Position));
            }
            if (altitudeChanged)
            {
                OnAltitudeChanged(new AltitudeChangedEventArgs(m_Altitude));
            }
            if (numberOfSatellitesUsedChanged)
            {
                // Raises the same event type used for in-view changes from GPGSV. Handlers compare
                // both counts with earlier values to tell which one moved.
                OnNumberOfSatellitesChanged(new NumberOfSatellitesChangedEventArgs(m_NumberOfSatellitesInView, m_NumberOfSatellitesUsed));
            }
        }

        #endregion
    }
}
