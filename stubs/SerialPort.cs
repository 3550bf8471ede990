// Device stand-in for the serial port and the GPS receiver behind it, compiled in place of
// System.dll's SerialPort when the library is not built on Windows: Mono's SerialPort opens no
// port on Linux and never raises DataReceived. PortName is the path of a file that plays the
// receiver's output: what it holds, and whatever is appended to it while the port is open,
// arrives as from a receiver. Only the members that GPSDevice calls are here.
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    internal class SerialPort
    {
        FileStream m_File;
        Thread m_Reader;
        Thread m_Notifier;
        volatile bool m_IsOpen;
        bool m_Received;
        readonly StringBuilder m_Unread = new StringBuilder();

        public string PortName { get; set; }

        public int BaudRate { get; set; }

        public int ReadTimeout { get; set; }

        /// <summary>
        /// Raised on a thread of the stand-in's own when bytes arrive. The args class cannot be
        /// made outside System.dll, so they are null.
        /// </summary>
        public event SerialDataReceivedEventHandler DataReceived;

        public bool IsOpen
        {
            get { return m_IsOpen; }
        }

        public int BytesToRead
        {
            get { lock (m_Unread) return m_Unread.Length; }
        }

        /// <summary>
        /// Opens the file; a missing one throws FileNotFoundException, an IOException, as a
        /// missing port does.
        /// </summary>
        public void Open()
        {
            m_File = new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            m_Unread.Length = 0;
            m_Received = false;
            m_IsOpen = true;
            m_Reader = new Thread(Read) { IsBackground = true };
            m_Notifier = new Thread(Notify) { IsBackground = true };
            m_Reader.Start();
            m_Notifier.Start();
        }

        public void Close()
        {
            lock (m_Unread)
            {
                m_IsOpen = false;
                Monitor.PulseAll(m_Unread);
            }
            m_Reader.Join();
            m_Notifier.Join();
            m_File.Close();
        }

        /// <summary>
        /// Returns the text up to "\n", without it. Waits up to ReadTimeout milliseconds for the
        /// rest of a line, then throws TimeoutException; the unread text stays.
        /// </summary>
        public string ReadLine()
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(ReadTimeout);
            lock (m_Unread)
            {
                int end;
                while ((end = m_Unread.ToString().IndexOf('\n')) < 0)
                {
                    if (!m_IsOpen)
                        throw new InvalidOperationException("The port is closed.");
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException();
                    Monitor.Wait(m_Unread, left);
                }
                string line = m_Unread.ToString(0, end);
                m_Unread.Remove(0, end + 1);
                return line;
            }
        }

        // Plays the receiver: takes what the file holds and what is appended to it later.
        void Read()
        {
            byte[] buffer = new byte[4096];
            while (m_IsOpen)
            {
                int count = m_File.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    Thread.Sleep(50);
                    continue;
                }
                lock (m_Unread)
                {
                    m_Unread.Append(Encoding.ASCII.GetString(buffer, 0, count));
                    m_Received = true;
                    Monitor.PulseAll(m_Unread);
                }
            }
        }

        // Raises DataReceived apart from the reading thread, so that a handler's ReadLine can
        // wait for the rest of a line.
        void Notify()
        {
            while (true)
            {
                lock (m_Unread)
                {
                    while (m_IsOpen && !(m_Received && m_Unread.Length > 0))
                        Monitor.Wait(m_Unread);
                    if (!m_IsOpen)
                        return;
                    m_Received = false;
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null)
                    handler(this, null);
            }
        }
    }
}
