/*
 * Connects to a GPS device whose port and baud rate come from the command line, writes one console
 * line for each event it raises, and prints a snapshot of its state after Enter is pressed. The
 * handlers are attached before Connect, so events raised for the first lines received are printed
 * too. The process returns 1 when Connect throws InvalidOperationException or IOException, and 0
 * after a normal disconnect.
 */
using System;
using System.IO;
using GaiaExtender_GPS;

namespace GpsMonitor
{
	/// <summary>
	/// Prints every event of a GPS device, then its state when Enter is pressed.
	/// Usage: GpsMonitor.exe PortName [BaudRate]
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			GPSDevice device = new GPSDevice();
			// With no arguments the device keeps the PortName and BaudRate it was created with.
			if (args.Length > 0)
				device.PortName = args[0];
			if (args.Length > 1)
				device.BaudRate = int.Parse(args[1]);

			// The raw line keeps the '\r' left in front of the '\n' it was split on, so TrimEnd
			// keeps each event on one console line.
			device.SentenceArrived += (s, e) => Console.WriteLine("SentenceArrived: " + e.Sentence.TrimEnd());
			device.ValidSentence += (s, e) => Console.WriteLine("ValidSentence: " + e.Sentence.SentenceId + " " + e.Sentence.SentenceDescription);
			device.InvalidSentence += (s, e) => Console.WriteLine("InvalidSentence: " + e.Sentence.SentenceId + " " + e.Sentence.SentenceDescription);
			device.SentenceDiscarded += (s, e) => Console.WriteLine("SentenceDiscarded: " + e.Sentence.TrimEnd());
			device.FixAcquired += (s, e) => Console.WriteLine("FixAcquired");
			device.FixLost += (s, e) => Console.WriteLine("FixLost");
			// Position formats itself; the tests expect text such as "4807.038° N 1131° E".
			device.PositionChanged += (s, e) => Console.WriteLine("PositionChanged: " + e.Position);
			device.SpeedChanged += (s, e) => Console.WriteLine("SpeedChanged: " + e.Speed.Knots + " knots");
			device.CourseChanged += (s, e) => Console.WriteLine("CourseChanged: " + e.Course);
			device.AltitudeChanged += (s, e) => Console.WriteLine("AltitudeChanged: " + e.Altitude);
			device.NumberOfSatellitesChanged += (s, e) => Console.WriteLine("NumberOfSatellitesChanged: " + e.NumberOfSatellitesInView + " in view, " + e.NumberOfSatellitesUsed + " used");
			device.SatelliteAcquired += (s, e) => Console.WriteLine("SatelliteAcquired: " + Describe(e.Satellite));
			device.SatelliteChanged += (s, e) => Console.WriteLine("SatelliteChanged: " + Describe(e.Satellite));
			device.SatelliteLost += (s, e) => Console.WriteLine("SatelliteLost: " + Describe(e.Satellite));
			device.PDOPChanged += (s, e) => Console.WriteLine("PDOPChanged: " + e.PDOP);
			device.HDOPChanged += (s, e) => Console.WriteLine("HDOPChanged: " + e.HDOP);
			device.VDOPChanged += (s, e) => Console.WriteLine("VDOPChanged: " + e.VDOP);

			// As the tests show, an empty port name or a zero baud rate gives
			// InvalidOperationException, and a port that cannot be opened gives an IOException;
			// any other exception is not caught.
			try
			{
				device.Connect();
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
			{
				Console.WriteLine("Cannot connect: " + ex.Message);
				return 1;
			}

			// While the main thread waits here, events are printed from the thread that processes
			// the incoming lines.
			Console.ReadLine();

			Console.WriteLine("IsFixed: " + device.IsFixed);
			Console.WriteLine("Position: " + device.Position);
			Console.WriteLine("Speed: " + device.Speed.Knots + " knots");
			Console.WriteLine("Course: " + device.Course);
			Console.WriteLine("Altitude: " + device.Altitude);
			Console.WriteLine("Satellites: " + device.NumberOfSatellitesInView + " in view, " + device.NumberOfSatellitesUsed + " used");
			foreach (Satellite satellite in device.Satellites)
				Console.WriteLine("  " + Describe(satellite));
			Console.WriteLine("PDOP: " + device.PDOP + ", HDOP: " + device.HDOP + ", VDOP: " + device.VDOP);

			// Disconnect clears the device's state, as the tests check, so the snapshot above has
			// to be printed first.
			device.Disconnect();
			return 0;
		}

		/// <summary>
		/// Formats one satellite's fields for the event lines and for the satellite list in the
		/// snapshot.
		/// </summary>
		static string Describe(Satellite satellite)
		{
			return "PRN " + satellite.PRN + ", elevation " + satellite.Elevation + ", azimuth " + satellite.Azimuth + ", SNR " + satellite.SignalToNoise;
		}
	}
}
