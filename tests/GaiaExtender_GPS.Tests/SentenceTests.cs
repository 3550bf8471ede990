/*
 * Checks that each sentence class parses single NMEA lines: the field values, HasValidData turning
 * false when a field is edited but the checksum after '*' is not, decimals read the same under a
 * comma culture, and how times are read. The line constants are internal so GPSDeviceTests can use
 * them through using static.
 */
using System;
using System.Globalization;
using System.Threading;
using GaiaExtender_GPS.Sentences;
using Xunit;

namespace GaiaExtender_GPS.Tests
{
	/// <summary>
	/// J7: each sentence class parses a real receiver line and checks its checksum. The lines
	/// serve the device tests too.
	/// </summary>
	public class SentenceTests
	{
		/// <summary>
		/// The longitude field "01131.000" parses to 1131.0; the leading zero does not matter.
		/// </summary>
		internal const string GPRMC = "$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A";
		internal const string GPGGA = "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47";
		internal const string GPGSA = "$GPGSA,A,3,04,05,,09,12,,,24,,,,,2.5,1.3,2.1*39";
		/// <summary>
		/// Part one of a two-part GSV group: 8 satellites in view, four of them listed in this
		/// part.
		/// </summary>
		internal const string GPGSV = "$GPGSV,2,1,08,01,40,083,46,02,17,308,41,12,07,344,39,14,22,228,45*75";

		[Fact]
		public void GPRMC_InBothForms()
		{
			Assert.True(GPRMCSentence.IsValidSentence(GPRMC));
			// IsValidSentence rejects a well-formed line of another sentence type.
			Assert.False(GPRMCSentence.IsValidSentence(GPGGA));
			GPRMCSentence rmc = new GPRMCSentence(GPRMC);
			Assert.True(rmc.HasValidData);
			Assert.True(rmc.IsFixed);
			Assert.Equal(4807.038, rmc.Latitude);
			Assert.Equal(DirectionIndicator.North, rmc.LatitudeDirection);
			Assert.Equal(1131.0, rmc.Longitude);
			Assert.Equal(DirectionIndicator.East, rmc.LongitudeDirection);
			Assert.Equal(22.4, rmc.Speed);
			Assert.Equal(84.4, rmc.Course);

			// NMEA 2.3: a mode indicator before the '*'; status V is no fix.
			GPRMCSentence rmc23 = new GPRMCSentence("$GPRMC,123519,V,4807.038,S,01131.000,W,022.4,084.4,230394,003.1,W,N*10");
			Assert.True(rmc23.HasValidData);
			Assert.False(rmc23.IsFixed);
			Assert.Equal(DirectionIndicator.South, rmc23.LatitudeDirection);
			Assert.Equal(DirectionIndicator.West, rmc23.LongitudeDirection);

			// The speed is changed but the checksum is not, so the checksum no longer matches.
			Assert.False(new GPRMCSentence(GPRMC.Replace("022.4", "023.4")).HasValidData);
		}

		[Fact]
		public void GPGGA_Parses()
		{
			GPGGASentence gga = new GPGGASentence(GPGGA);
			Assert.True(gga.HasValidData);
			Assert.True(gga.IsFixed);
			Assert.Equal(4807.038, gga.Latitude);
			Assert.Equal(1131.0, gga.Longitude);
			Assert.Equal(DirectionIndicator.East, gga.LongitudeDirection);
			Assert.Equal(8, gga.NumberOfSatellitesUsed);
			Assert.Equal(0.9, gga.HDOP);
			Assert.Equal(545.4, gga.Altitude);
			// The time field "123519" is read as 12:35:19.
			Assert.Equal(12, gga.SatelliteTime.Hour);
			Assert.Equal(35, gga.SatelliteTime.Minute);
			Assert.Equal(19, gga.SatelliteTime.Second);

			Assert.False(new GPGGASentence(GPGGA.Replace(",1,08,", ",1,09,")).HasValidData);
		}

		[Fact]
		public void GPGSA_Parses()
		{
			GPGSASentence gsa = new GPGSASentence(GPGSA);
			Assert.True(gsa.HasValidData);
			// Empty slots in the PRN list are skipped: "04,05,,09,12,,,24" gives 4, 5, 9, 12, 24.
			Assert.Equal(new int[] { 4, 5, 9, 12, 24 }, gsa.SatellitesPRN);
			Assert.Equal(2.5, gsa.PDOP);
			Assert.Equal(1.3, gsa.HDOP);
			Assert.Equal(2.1, gsa.VDOP);

			Assert.False(new GPGSASentence(GPGSA.Replace("2.5", "2.6")).HasValidData);
		}

		[Fact]
		public void GPGSV_Parses()
		{
			GPGSVSentence gsv = new GPGSVSentence(GPGSV);
			Assert.True(gsv.HasValidData);
			Assert.Equal(2, gsv.NumberOfSentences);
			Assert.Equal(1, gsv.SentenceNumber);
			Assert.Equal(8, gsv.NumberOfSatellitesInView);
			Assert.Equal(4, gsv.Satellites.Count);
			Assert.Equal(14, gsv.Satellites[3].PRN);
			Assert.Equal(22, gsv.Satellites[3].Elevation);
			Assert.Equal(228, gsv.Satellites[3].Azimuth);
			Assert.Equal(45, gsv.Satellites[3].SignalToNoise);

			Assert.False(new GPGSVSentence(GPGSV.Replace(",45*", ",44*")).HasValidData);
			// A null line, an empty line and a line of another type all throw
			// ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => new GPGSVSentence(null));
			Assert.Throws<ArgumentNullException>(() => new GPGSVSentence(""));
			Assert.Throws<ArgumentNullException>(() => new GPGSVSentence(GPGSA));
		}

		[Fact]
		public void Sentences_ReadDotDecimals_UnderACommaCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// de-DE uses a comma as its decimal separator, so "084.4" read with the current
				// culture would not give 84.4.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal(84.4, new GPRMCSentence(GPRMC).Course);
				Assert.Equal(4807.038, new GPGGASentence(GPGGA).Latitude);
				Assert.Equal(2.5, new GPGSASentence(GPGSA).PDOP);
			}
			finally
			{
				// Puts back the thread's culture so other tests running on this thread are not
				// affected.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void GPGSV_LastPartWithFewerSatellites_HasValidChecksum()
		{
			// A final part with only two satellites, and with the '\r' left from splitting at
			// '\n', still passes the checksum check.
			GPGSVSentence gsv = new GPGSVSentence("$GPGSV,2,2,08,17,40,083,46,19,17,308,41*7A\r");
			Assert.True(gsv.HasValidData);
			Assert.Equal(2, gsv.Satellites.Count);
		}

		[Fact]
		public void GPGGA_TimeFractionAndUTCDate()
		{
			// The fraction ".5" of "092750.5" becomes 500 milliseconds.
			Assert.Equal(500, new GPGGASentence("$GPGGA,092750.5,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*58").SatelliteTime.Millisecond);

			// In a zone ahead of UTC (UTC+1 here), local midnight turned into UTC falls on the day
			// before for all but the last hour of the UTC day.
			string tz = Environment.GetEnvironmentVariable("TZ");
			try
			{
				// ClearCachedData makes TimeZoneInfo.Local read TZ again; the finally block does
				// the same after restoring TZ.
				Environment.SetEnvironmentVariable("TZ", "Etc/GMT-1");
				TimeZoneInfo.ClearCachedData();
				GPGGASentence gga = new GPGGASentence("$GPGGA,092750.50,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*68");
				Assert.Equal(500, gga.SatelliteTime.Millisecond);
				// GGA carries no date, so the time is expected to fall on today's UTC date.
				Assert.Equal(DateTime.UtcNow.Date, gga.SatelliteTime.Date);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}
		}
	}
}
