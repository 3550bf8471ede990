/*
 * Tests GPSDevice end to end: each test writes receiver lines to a temporary file, sets the
 * device's PortName to that file's path, connects, and compares the names of the events raised, in
 * order, with an expected list. Receiver always adds a GPVTG line last, which the device discards.
 * Run waits until that discard is logged, so the lines before it have been handled. Events arrive
 * on the device's processing thread, so logging and waiting both go through the Receiver's lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static GaiaExtender_GPS.Tests.SentenceTests;

namespace GaiaExtender_GPS.Tests
{
	/// <summary>
	/// J1-J6 and J8: a GPSDevice as a program joins it, on a temporary file that plays the
	/// receiver through the serial-port stand-in.
	/// </summary>
	public class GPSDeviceTests
	{
		/// <summary>
		/// A sentence type the device does not use, so it only raises SentenceDiscarded; this is
		/// what Run waits for.
		/// </summary>
		const string GPVTG = "$GPVTG,084.4,T,087.5,M,022.4,N,041.5,K*48";
		/// <summary>
		/// A one-part group listing satellites 4, 5, 9 and 12. In the GSV test it ends with
		/// satellite 9 at elevation 8 instead of 7 and without satellite 24.
		/// </summary>
		const string GPGSV_GROUP = "$GPGSV,1,1,04,04,40,083,46,05,17,308,41,09,08,344,39,12,22,228,45*7B";
		/// <summary>
		/// The text Position gives for the latitude 4807.038 N and longitude 01131.000 E carried by
		/// GPRMC and GPGGA.
		/// </summary>
		const string POSITION = "4807.038° N 1131° E";

		[Fact]
		public void Connect_ThenDisconnect_ResetsTheState()
		{
			using (Receiver r = new Receiver(GPRMC, GPGGA, GPGSA, GPGSV_GROUP))
			{
				r.Run();
				Assert.True(r.Device.IsConnected);
				Assert.True(r.Device.IsFixed);
				Assert.Equal(4, r.Device.Satellites.Count);

				r.Device.Disconnect();
				Assert.False(r.Device.IsConnected);
				// The processing thread resets the state, VDOP last, once the port is closed.
				Assert.True(SpinWait.SpinUntil(() => r.Device.VDOP == 0, 10000));
				Assert.False(r.Device.IsFixed);
				Assert.Equal(0, r.Device.Position.Latitude.DegreeDecimalMinutes);
				Assert.Equal(0, r.Device.Speed.Knots);
				Assert.Equal(0, r.Device.Course);
				Assert.Equal(0, r.Device.Altitude);
				Assert.Equal(0, r.Device.NumberOfSatellitesInView);
				Assert.Equal(0, r.Device.NumberOfSatellitesUsed);
				Assert.Empty(r.Device.Satellites);
				Assert.Equal(0, r.Device.PDOP);

				// Connecting again reuses the port.
				r.Run();
				Assert.True(r.Device.IsFixed);
			}
		}

		[Fact]
		public void Connect_Errors()
		{
			GPSDevice device = new GPSDevice();
			// Disconnect before any Connect throws.
			Assert.Throws<InvalidOperationException>(() => device.Disconnect());
			device.PortName = "";
			Assert.Throws<InvalidOperationException>(() => device.Connect());
			// A new GUID in the temporary folder names no existing file, so opening the port fails
			// with an IOException.
			device.PortName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Assert.ThrowsAny<IOException>(() => device.Connect());
			Assert.False(device.IsConnected);

			using (Receiver r = new Receiver())
			{
				r.Device.BaudRate = 0;
				Assert.Throws<InvalidOperationException>(() => r.Device.Connect());
				r.Device.BaudRate = 9600;
				r.Run();
				// While connected, a second Connect and any change to PortName or BaudRate throw,
				// and the connection stays up.
				Assert.Throws<InvalidOperationException>(() => r.Device.Connect());
				Assert.Throws<InvalidOperationException>(() => r.Device.PortName = "COM2");
				Assert.Throws<InvalidOperationException>(() => r.Device.BaudRate = 4800);
				Assert.True(r.Device.IsConnected);
			}
		}

		[Fact]
		public void SentenceStream_ValidInvalidDiscarded()
		{
			// The second line has its checksum changed. It still raises SentenceArrived, but it
			// parses as invalid, and the event still carries its sentence id.
			using (Receiver r = new Receiver(GPRMC, GPRMC.Replace("*6A", "*6B")))
			{
				r.Run();
				Assert.Equal(new[] {
					"SentenceArrived " + GPRMC, "ValidSentence $GPRMC",
					"SentenceArrived " + GPRMC.Replace("*6A", "*6B"), "InvalidSentence $GPRMC",
					"SentenceArrived " + GPVTG, "SentenceDiscarded " + GPVTG }, r.Stream);
			}
		}

		[Fact]
		public void GPRMC_RaisesChangesOnly()
		{
			// The second, identical GPRMC changes nothing and raises nothing. The third has status
			// V and empty fields: it raises only FixLost, and the speed stays at 22.4.
			using (Receiver r = new Receiver(GPRMC, GPRMC, "$GPRMC,123521,V,,,,,,,230394,,*38"))
			{
				r.Run();
				Assert.Equal(new[] { "FixAcquired", "PositionChanged " + POSITION, "SpeedChanged 22.4", "CourseChanged 84.4", "FixLost" }, r.Events);
				Assert.False(r.Device.IsFixed);
				Assert.Equal(22.4, r.Device.Speed.Knots);
			}
		}

		[Fact]
		public void GPGGA_AltitudeAndSatellitesUsed()
		{
			// The second GGA has fix quality 0 and raises only FixLost. The satellite count reads
			// 0 in view because GGA carries only the number used.
			using (Receiver r = new Receiver(GPGGA, "$GPGGA,123520,,,,,0,00,,,M,,M,,*61"))
			{
				r.Run();
				Assert.Equal(new[] { "FixAcquired", "PositionChanged " + POSITION, "AltitudeChanged 545.4", "NumberOfSatellitesChanged 0 8", "FixLost" }, r.Events);
				Assert.Equal(545.4, r.Device.Altitude);
				Assert.Equal(8, r.Device.NumberOfSatellitesUsed);
			}
		}

		[Fact]
		public void GPGSV_Groups_AcquireChangeAndLoseSatellites()
		{
			// Part one of a five-satellite group acquires 4, 5, 9 and 12, and the in-view count
			// changes before part two acquires 24. The later one-part group changes 9's elevation
			// and drops 24; SatelliteLost comes after the new count.
			using (Receiver r = new Receiver(
				"$GPGSV,2,1,05,04,40,083,46,05,17,308,41,09,07,344,39,12,22,228,45*76",
				"$GPGSV,2,2,05,24,55,120,44*49",
				GPGSV_GROUP))
			{
				r.Run();
				Assert.Equal(new[] {
					"SatelliteAcquired 4", "SatelliteAcquired 5", "SatelliteAcquired 9", "SatelliteAcquired 12",
					"NumberOfSatellitesChanged 5 0", "SatelliteAcquired 24",
					"SatelliteChanged 9", "NumberOfSatellitesChanged 4 0", "SatelliteLost 24" }, r.Events);
				Assert.Equal(new[] { 4, 5, 9, 12 }, r.Device.Satellites.Select(s => s.PRN));
				// The list is in PRN order, so index 2 is satellite 9, now at elevation 8.
				Assert.Equal(8, r.Device.Satellites[2].Elevation);
				Assert.Equal(4, r.Device.NumberOfSatellitesInView);
			}
		}

		[Fact]
		public void GPGSA_DilutionOfPrecision()
		{
			using (Receiver r = new Receiver(GPGSA))
			{
				r.Run();
				// The three DOP events come in the order PDOP, HDOP, VDOP.
				Assert.Equal(new[] { "PDOPChanged 2.5", "HDOPChanged 1.3", "VDOPChanged 2.1" }, r.Events);
				Assert.Equal(2.1, r.Device.VDOP);
			}
		}

		/// <summary>
		/// A GPSDevice whose port is a temporary file holding the given lines and a GPVTG line last,
		/// with the events it raised, in order.
		/// </summary>
		sealed class Receiver : IDisposable
		{
			public readonly GPSDevice Device = new GPSDevice();
			/// <summary>
			/// Stream gets the per-line events (arrived, valid, invalid, discarded) and Events gets
			/// the state changes, so each test can compare one list.
			/// </summary>
			public readonly List<string> Stream = new List<string>();
			public readonly List<string> Events = new List<string>();
			readonly string m_Path = Path.GetTempFileName();

			public Receiver(params string[] lines)
			{
				// Lines end in "\r\n" as receiver output does. Splitting at '\n' leaves the '\r',
				// which the handlers below trim off.
				File.WriteAllText(m_Path, string.Concat(lines.Concat(new[] { GPVTG }).Select(line => line + "\r\n")));
				Device.PortName = m_Path;
				Device.SentenceArrived += (s, e) => Log(Stream, "SentenceArrived " + e.Sentence.TrimEnd('\r'));
				Device.ValidSentence += (s, e) => Log(Stream, "ValidSentence " + e.Sentence.SentenceId);
				Device.InvalidSentence += (s, e) => Log(Stream, "InvalidSentence " + e.Sentence.SentenceId);
				Device.SentenceDiscarded += (s, e) => Log(Stream, "SentenceDiscarded " + e.Sentence.TrimEnd('\r'));
				Device.FixAcquired += (s, e) => Log(Events, "FixAcquired");
				Device.FixLost += (s, e) => Log(Events, "FixLost");
				Device.PositionChanged += (s, e) => Log(Events, "PositionChanged " + e.Position);
				Device.SpeedChanged += (s, e) => Log(Events, "SpeedChanged " + e.Speed.Knots);
				Device.CourseChanged += (s, e) => Log(Events, "CourseChanged " + e.Course);
				Device.AltitudeChanged += (s, e) => Log(Events, "AltitudeChanged " + e.Altitude);
				Device.NumberOfSatellitesChanged += (s, e) => Log(Events, "NumberOfSatellitesChanged " + e.NumberOfSatellitesInView + " " + e.NumberOfSatellitesUsed);
				Device.SatelliteAcquired += (s, e) => Log(Events, "SatelliteAcquired " + e.Satellite.PRN);
				Device.SatelliteChanged += (s, e) => Log(Events, "SatelliteChanged " + e.Satellite.PRN);
				Device.SatelliteLost += (s, e) => Log(Events, "SatelliteLost " + e.Satellite.PRN);
				Device.PDOPChanged += (s, e) => Log(Events, "PDOPChanged " + e.PDOP);
				Device.HDOPChanged += (s, e) => Log(Events, "HDOPChanged " + e.HDOP);
				Device.VDOPChanged += (s, e) => Log(Events, "VDOPChanged " + e.VDOP);
			}

			/// <summary>
			/// Connects, and waits ten seconds at most until the last line, GPVTG, is discarded.
			/// </summary>
			public void Run()
			{
				// Clearing the lists before Connect stops a second Run from finding the discard
				// logged by the first one.
				lock (this)
				{
					Stream.Clear();
					Events.Clear();
					Device.Connect();
					// Monitor.Wait releases the lock so Log can run, and returns false after ten
					// seconds with no pulse, which fails the assert. The loop rechecks because Log
					// pulses for every line it logs.
					while (!Stream.Contains("SentenceDiscarded " + GPVTG))
						Assert.True(Monitor.Wait(this, 10000), "The device raised no SentenceDiscarded for the last line.");
				}
			}

			void Log(List<string> list, string line)
			{
				lock (this)
				{
					list.Add(line);
					Monitor.PulseAll(this);
				}
			}

			public void Dispose()
			{
				// Disconnect throws when not connected, for example after a test has already
				// disconnected.
				if (Device.IsConnected)
					Device.Disconnect();
				File.Delete(m_Path);
			}
		}
	}
}
