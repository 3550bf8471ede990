using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GaiaExtender_GPS.Sentences;

namespace GaiaExtender_GPS
{
	/// <summary>
	/// Hold one Lat,Long Position.
	/// </summary>
	public class Position
	{
		#region Members
		private Coordinate m_Latitude = new Coordinate();
		private Coordinate m_Longitude = new Coordinate();
		#endregion

		#region Properties
		/// <summary>
		/// Hold the Latitude part of the position.
		/// </summary>
		public Coordinate Latitude { get { return m_Latitude; } }

		/// <summary>
		/// Hold the Longitude part of the position.
		/// </summary>
		public Coordinate Longitude { get { return m_Longitude; } }

		public override string ToString()
		{
			// Each direction is shortened to its first letter with Remove(1), so North, South,
			// East and West print as N, S, E and W; renaming an enum member changes the printed
			// letter.
			return m_Latitude.DegreeDecimalMinutes + "° " + m_Latitude.Direction.ToString().Remove(1) +
				" " + m_Longitude.DegreeDecimalMinutes + "° " + m_Longitude.Direction.ToString().Remove(1);
		}
		#endregion
	}

	/// <summary>
	/// Hold one Latitude or Longitude.
	/// </summary>
	public class Coordinate
	{
		#region Members
		private double m_DegreeDecimalMinutes;
		private DirectionIndicator m_Direction;
		#endregion

		#region Properties
		/// <summary>
		/// The value as the sentence gives it: ddmm.mmmm (dddmm.mmmm for a longitude).
		/// </summary>
		public double DegreeDecimalMinutes
		{
			get { return m_DegreeDecimalMinutes; }
			set { m_DegreeDecimalMinutes = value; }
		}

		/// <summary>
		/// North or South for a latitude, East or West for a longitude.
		/// </summary>
		public DirectionIndicator Direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}
		#endregion
	}

	/// <summary>
	/// Hold the speed over ground.
	/// </summary>
	public class Speed
	{
		#region Members
		private double m_Knots;
		#endregion

		#region Properties
		/// <summary>
		/// Speed over ground in knots.
		/// </summary>
		public double Knots
		{
			get { return m_Knots; }
			set { m_Knots = value; }
		}
		#endregion
	}

	/// <summary>
	/// One satellite in view, kept up to date from the GPGSV sentences.
	/// </summary>
	public class Satellite
	{
		#region Members
		private int m_PRN;
		private int m_Elevation;
		private int m_Azimuth;
		private int m_SignalToNoise;
		#endregion

		/// <summary>
		/// One satellite in view, kept up to date from the GPGSV sentences.
		/// </summary>
		public Satellite(SatelliteInfo satelliteInfo)
		{
			m_PRN = satelliteInfo.PRN;
			Update(satelliteInfo);
		}

		#region Properties
		/// <summary>
		/// SV PRN Number (1 to max of 32)
		/// </summary>
		public int PRN { get { return m_PRN; } }

		/// <summary>
		/// Elevation in degrees (max 90)
		/// </summary>
		public int Elevation { get { return m_Elevation; } }

		/// <summary>
		/// Azimuth, degrees True (max 359)
		/// </summary>
		public int Azimuth { get { return m_Azimuth; } }

		/// <summary>
		/// Signal to noise ratio in dB (C/No range 0-99)
		/// </summary>
		public int SignalToNoise { get { return m_SignalToNoise; } }
		#endregion

		/// <summary>
		/// Take the new values of the satellite. Return true if any of them changed.
		/// </summary>
		public bool Update(SatelliteInfo satelliteInfo)
		{
			bool changed = m_Elevation != satelliteInfo.Elevation ||
				m_Azimuth != satelliteInfo.Azimuth ||
				m_SignalToNoise != satelliteInfo.SignalToNoise;

			m_Elevation = satelliteInfo.Elevation;
			m_Azimuth = satelliteInfo.Azimuth;
			m_SignalToNoise = satelliteInfo.SignalToNoise;
			return changed;
		}
	}

}

namespace GaiaExtender_GPS.Sentences
{
	/// <summary>
	/// Base of the NMEA sentence classes.
	/// </summary>
	public abstract class SentenceBase
	{
		private int m_CalculatedChecksum;
		/// <summary>
		/// Base of the NMEA sentence classes. Takes any string: the derived class checks it.
		/// </summary>
		protected SentenceBase(string sentence)
		{
			// The NMEA checksum: the XOR of every character between '$' and '*'.
			if (sentence == null)
				return;
			for (int i = sentence.StartsWith("$") ? 1 : 0; i < sentence.Length && sentence[i] != '*'; ++i)
				m_CalculatedChecksum ^= sentence[i];
		}

		/// <summary>
		/// The sentence's identifier, such as "$GPRMC".
		/// </summary>
		public abstract string SentenceId { get; }

		/// <summary>
		/// What the sentence holds.
		/// </summary>
		public abstract string SentenceDescription { get; }

		/// <summary>
		/// True when the checksum of the sentence is right.
		/// </summary>
		public abstract bool HasValidData { get; }

		/// <summary>
		/// The checksum calculated from the characters between '$' and '*'.
		/// </summary>
		public int CalculatedChecksum
		{
			get { return m_CalculatedChecksum; }
		}
	}

	/// <summary>
	/// One satellite of a GPGSV sentence.
	/// </summary>
	public class SatelliteInfo
	{
		private int m_PRN;
		private int m_Elevation;
		private int m_Azimuth;
		private int m_SignalToNoise;
		/// <summary>
		/// One satellite of a GPGSV sentence.
		/// </summary>
		public SatelliteInfo(int prn, int elevation, int azimuth, int signalToNoise)
		{
			m_PRN = prn;
			m_Elevation = elevation;
			m_Azimuth = azimuth;
			m_SignalToNoise = signalToNoise;
		}

		/// <summary>
		/// SV PRN Number (1 to max of 32)
		/// </summary>
		public int PRN { get { return m_PRN; } }

		/// <summary>
		/// Elevation in degrees (max 90)
		/// </summary>
		public int Elevation { get { return m_Elevation; } }

		/// <summary>
		/// Azimuth, degrees True (max 359)
		/// </summary>
		public int Azimuth { get { return m_Azimuth; } }

		/// <summary>
		/// Signal to noise ratio in dB (C/No range 0-99)
		/// </summary>
		public int SignalToNoise { get { return m_SignalToNoise; } }
	}

	/// <summary>
	/// GPRMC - Recommended Minimum Specific GPS/Transit Data
	/// </summary>
	public class GPRMCSentence : SentenceBase
	{
		private const string SENTENCE_ID = "$GPRMC";
		private const string SENTENCE_DESCRIPTION = "Recommended Minimum Specific GPS/Transit Data";
		private bool m_Fixed;
		private double m_Latitude;
		private DirectionIndicator m_LatitudeDirection;
		private double m_Longitude;
		private DirectionIndicator m_LongitudeDirection;
		private double m_Speed;
		private double m_Course;
		private int m_Checksum;
		/// <summary>
		/// GPRMC - Recommended Minimum Specific GPS/Transit Data
		/// </summary>
		public GPRMCSentence(string sentence)
			: base(sentence)
		{
			if (!IsValidSentence(sentence))
				throw new ArgumentNullException("sentence");

			// The checksum is the word after '*': NMEA 2.3 puts a mode indicator before it.
			string[] parts = sentence.Split(new char[] { '*' });
			if (parts.Length > 1 && parts[1].Trim().Length > 0)
				m_Checksum = int.Parse(parts[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);

			Parse(parts[0].Split(new char[] { ',' }));
		}

		/// <summary>
		/// Return "$GPRMC"
		/// </summary>
		public override string SentenceId
		{
			get { return SENTENCE_ID; }
		}

		/// <summary>
		/// Return "Recommended Minimum Specific GPS/Transit Data"
		/// </summary>
		public override string SentenceDescription
		{
			get { return SENTENCE_DESCRIPTION; }
		}

		public bool IsFixed
		{
			get { return m_Fixed; }
		}

		public double Latitude
		{
			get { return m_Latitude; }
		}

		public DirectionIndicator LatitudeDirection
		{
			get { return m_LatitudeDirection; }
		}

		public double Longitude
		{
			get { return m_Longitude; }
		}

		public DirectionIndicator LongitudeDirection
		{
			get { return m_LongitudeDirection; }
		}

		/// <summary>
		/// Speed over ground in knots.
		/// </summary>
		public double Speed
		{
			get { return m_Speed; }
		}

		/// <summary>
		/// Course over ground in degrees true.
		/// </summary>
		public double Course
		{
			get { return m_Course; }
		}

		/// <summary>
		/// Check the checksum.
		/// </summary>
		public override bool HasValidData
		{
			get { return m_Checksum == CalculatedChecksum; }
		}

		private void Parse(string[] words)
		{ // $GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A
			for (int i = 1; i < words.Length; ++i)
			{
				switch (i)
				{
					case 2:	// Status: A = valid position, V = receiver warning
						m_Fixed = words[i].Trim() == "A";
						break;
					case 3:	// Latitude
						if (words[i].Trim().Length > 0)
							m_Latitude = double.Parse(words[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 4:
						if (words[i].Trim() == "N")
							m_LatitudeDirection = DirectionIndicator.North;
						else if (words[i].Trim() == "S")
							m_LatitudeDirection = DirectionIndicator.South;
						break;
					case 5:	// Longitude
						if (words[i].Trim().Length > 0)
							m_Longitude = double.Parse(words[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 6:
						if (words[i].Trim() == "E")
							m_LongitudeDirection = DirectionIndicator.East;
						else if (words[i].Trim() == "W")
							m_LongitudeDirection = DirectionIndicator.West;
						break;
					case 7:	// Speed over ground, knots
						if (words[i].Trim().Length > 0)
							m_Speed = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 8:	// Course over ground, degrees true
						if (words[i].Trim().Length > 0)
							m_Course = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
				}
			}
		}

		/// <summary>
		/// Determine if the sentence is a GPRMC sentence or not.
		/// </summary>
		public static bool IsValidSentence(string sentence)
		{
			if (string.IsNullOrEmpty(sentence))
				return false;
			if (!sentence.StartsWith(SENTENCE_ID))
				return false;
			return true;
		}
	}

	/// <summary>
	/// Satellites in view sentence (GPGSV)
	/// </summary>
	public class GPGSVSentence : SentenceBase
	{
		private const string SENTENCE_ID = "$GPGSV";
		private const string SENTENCE_DESCRIPTION = "Satellites in View";
		private int m_NumberOfSentences;
		private int m_SentenceNumber;
		private int m_NumberOfSatellitesInView;
		private Collection<SatelliteInfo> m_Satellites;
		private ReadOnlyCollection<SatelliteInfo> m_roSatellites;
		private int m_Checksum;
		/// <summary>
		/// Satellites in view sentence (GPGSV)
		/// </summary>
		public GPGSVSentence(string sentence)
			: base(sentence)
		{
			// Throws for a null or empty sentence and also for any sentence that does not start
			// with "$GPGSV".
			if (!IsValidSentence(sentence))
				throw new ArgumentNullException("sentence");

			m_Satellites = new Collection<SatelliteInfo>();
			m_roSatellites = new ReadOnlyCollection<SatelliteInfo>(m_Satellites);

			// Turning '*' into ',' makes the checksum after the asterisk the last word, so Parse
			// reads it by index like any other field.
			string[] words = sentence.Replace('*', ',').Split(new char[] { ',' });

			Parse(words);
		}

		/// <summary>
		/// Return "$GPGSV"
		/// </summary>
		public override string SentenceId
		{
			get { return SENTENCE_ID; }
		}

		/// <summary>
		/// Return "Satellites in View"
		/// </summary>
		public override string SentenceDescription
		{
			get { return SENTENCE_DESCRIPTION; }
		}

		/// <summary>
		/// The total number of GPGSV sentences for his epoch (1 to max of 9)
		/// </summary>
		public int NumberOfSentences
		{
			get { return m_NumberOfSentences; }
		}

		/// <summary>
		/// The sentence number for this epoch (1 to max of 3)
		/// </summary>
		public int SentenceNumber
		{
			get { return m_SentenceNumber; }
		}

		/// <summary>
		/// The number of satellites in view (0-12)
		/// </summary>
		public int NumberOfSatellitesInView
		{
			get { return m_NumberOfSatellitesInView; }
		}

		/// <summary>
		/// A collection of up to 4 SatelliteInfo objects for this GPGSV sentence.
		/// </summary>
		public ReadOnlyCollection<SatelliteInfo> Satellites
		{
			get { return m_roSatellites; }
		}

		/// <summary>
		/// Check the checksum.
		/// </summary>
		public override bool HasValidData
		{
			// True only when the hex value parsed from the sentence equals the checksum computed
			// by the base class.
			get { return m_Checksum == CalculatedChecksum; }
		}

		private void Parse(string[] words)
		{
			// Word 0 is the sentence id and is skipped. A short sentence simply ends the loop
			// early, leaving the fields it did not reach at zero.
			for (int i = 1; i < words.Length; ++i)
			{
				switch (i)
				{
					case 1:	// Number of sentences
						if (words[i].Trim().Length > 0)
							m_NumberOfSentences = int.Parse(words[i]);
						break;
					case 2:	// Sentence Number
						if (words[i].Trim().Length > 0)
							m_SentenceNumber = int.Parse(words[i]);
						break;
					case 3:	// Number of Satellites in view
						if (words[i].Trim().Length > 0)
							m_NumberOfSatellitesInView = int.Parse(words[i]);
						break;
					// Each satellite takes four words starting at word 4, 8, 12 or 16, so one
					// sentence holds at most four satellites.
					case 4:	// SV PRN Number (1 to max of 32)
					case 8:	// SV PRN Number (1 to max of 32)
					case 12:	// SV PRN Number (1 to max of 32)
					case 16:	// SV PRN Number (1 to max of 32)
						// Elevation in degrees (max 90),
						// Azimuth, degrees True (max 359),
						// Signal to noise ratio in dB (C/No range 0-99)
						if (words.Length >= i + 4 && 
							words[i].Trim().Length > 0 &&
							words[i + 1].Trim().Length > 0 &&
							words[i + 2].Trim().Length > 0)
						{
							int nSatellitePRN = int.Parse(words[i]);
							int nElevation = int.Parse(words[i + 1]);
							int nAzimuth = int.Parse(words[i + 2]);
							int nSignalToNoise = words[i + 3].Trim().Length > 0 ? int.Parse(words[i + 3]) : 0;
							// A satellite is added when its PRN, elevation and azimuth are present; a
							// satellite in view that is not tracked has an empty signal to noise
							// ratio, read as 0.
							m_Satellites.Add(new SatelliteInfo(nSatellitePRN, nElevation, nAzimuth, nSignalToNoise));
						}
						break;
				}
			}

			// The checksum is the last word, after the satellite blocks that the sentence holds.
			if (words[words.Length - 1].Trim().Length > 0)
				m_Checksum = int.Parse(words[words.Length - 1].Replace("\r", string.Empty), System.Globalization.NumberStyles.AllowHexSpecifier);
		}

		/// <summary>
		/// Determine if the sentence is a GPGSV sentence or not.
		/// </summary>
		public static bool IsValidSentence(string sentence)
		{
			if (string.IsNullOrEmpty(sentence))
				return false;
			if (!sentence.StartsWith(SENTENCE_ID))
				return false;
			return true;
		}
	}

	/// <summary>
	/// GPGSA - GPS DOP and Active Satellites
	/// </summary>
	public class GPGSASentence : SentenceBase
	{
		private const string SENTENCE_ID = "$GPGSA";
		private const string SENTENCE_DESCRIPTION = "GPS DOP and Active Satellites";
		private double m_PDOP;
		private double m_HDOP;
		private double m_VDOP;
		private Collection<int> m_SatellitesPRN;
		private ReadOnlyCollection<int> m_roSatellitesPRN;
		private int m_Checksum;
		/// <summary>
		/// GPGSA - GPS DOP and Active Satellites
		/// </summary>
		public GPGSASentence(string sentence)
			: base(sentence)
		{
			if (!IsValidSentence(sentence))
				throw new ArgumentNullException("sentence");

			m_SatellitesPRN = new Collection<int>();
			m_roSatellitesPRN = new ReadOnlyCollection<int>(m_SatellitesPRN);

			// The '*' replacement puts the checksum at word 18 after the twelve PRN slots and
			// three DOP values.
			string[] words = sentence.Replace('*', ',').Split(new char[] { ',' });

			Parse(words);
		}

		/// <summary>
		/// Return $GPGSA
		/// </summary>
		public override string SentenceId
		{
			get { return SENTENCE_ID; }
		}

		/// <summary>
		/// Return "GPS DOP and Active Satellites"
		/// </summary>
		public override string SentenceDescription
		{
			get { return SENTENCE_DESCRIPTION; }
		}

		/// <summary>
		/// PDOP (1 to 99.9)
		/// </summary>
		public double PDOP
		{
			get { return m_PDOP; }
		}

		/// <summary>
		/// HDOP (1 to 99.9)
		/// </summary>
		public double HDOP
		{
			get { return m_HDOP; }
		}

		/// <summary>
		/// VDOP (1 to 99.9)
		/// </summary>
		public double VDOP
		{
			get { return m_VDOP; }
		}

		/// <summary>
		/// A read only collection of int. Each int is the Satellite PRN Number of the satellite this
		/// sentence is talking about.
		/// </summary>
		public ReadOnlyCollection<int> SatellitesPRN
		{
			get { return m_roSatellitesPRN; }
		}

		/// <summary>
		/// Check the checksum.
		/// </summary>
		public override bool HasValidData
		{
			get { return m_Checksum == CalculatedChecksum; }
		}

		private void Parse(string[] words)
		{ // -1,$GPGSA,A,2,3,7,,,,,16,18,,,,3.6,2.2,2.9,*35
			// Words 1 and 2 are never read, so the mode fields have no effect.
			for (int i = 1; i < words.Length; ++i)
			{
				switch (i)
				{
					case 3:	// Satellite used in solution (PRN Number)
					case 4:	// Se above
					case 5:	// Se above
					case 6:	// Se above
					case 7:	// Se above
					case 8:	// Se above
					case 9:	// Se above
					case 10:	// Se above
					case 11:	// Se above
					case 12:	// Se above
					case 13:	// Se above
					case 14:	// Se above
						// Empty PRN slots are skipped, so the collection holds only the satellites
						// actually listed, in sentence order.
						if (words[i].Trim().Length > 0)
							m_SatellitesPRN.Add(Int32.Parse(words[i]));
						break;
					case 15:	//  PDOP
						if (words[i].Trim().Length > 0)
							m_PDOP = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 16:	//  HDOP
						if (words[i].Trim().Length > 0)
							m_HDOP = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 17:	//  VDOP
						if (words[i].Trim().Length > 0)
							m_VDOP = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 18:
						if (words[i].Trim().Length > 0)
							m_Checksum = int.Parse(words[i].Replace("\r", string.Empty), System.Globalization.NumberStyles.AllowHexSpecifier);
						break;
				}
			}
		}

		/// <summary>
		/// Determine if the sentence is a GPGSA sentence or not.
		/// </summary>
		public static bool IsValidSentence(string sentence)
		{
			if (string.IsNullOrEmpty(sentence))
				return false;
			if (!sentence.StartsWith(SENTENCE_ID))
				return false;
			return true;
		}
	}

	/// <summary>
	/// GPGGA – Global Positioning System Fix Data, time, position and fix related data for a GPS receiver.
	/// </summary>
	public class GPGGASentence : SentenceBase
	{
		private const string SENTENCE_ID = "$GPGGA";
		private const string SENTENCE_DESCRIPTION = "Global Positioning System Fix Data";
		private DateTime m_SatelliteTime;
		private bool m_Fixed;
		private double m_Latitude;
		private DirectionIndicator m_LatitudeDirection;
		private double m_Longitude;
		private DirectionIndicator m_LongitudeDirection;
		private int m_NumberOfSatellitesUsed;
		private double m_HDOP;
		private double m_Altitude;
		private int m_Checksum;
		/// <summary>
		/// GPGGA – Global Positioning System Fix Data, time, position and fix related data for a GPS receiver.
		/// </summary>
		public GPGGASentence(string message) :
			base(message)
		{
			if (!IsValidSentence(message))
				throw new ArgumentNullException("message");

			// The '*' replacement puts the checksum at word 15, right after the first fourteen
			// fields.
			string[] words = message.Replace('*', ',').Split(new char[] { ',' });

			Parse(words);
		}

		/// <summary>
		/// Return "$GPGGA"
		/// </summary>
		public override string SentenceId
		{
			get { return SENTENCE_ID; }
		}

		/// <summary>
		/// Return "Global Positioning System Fix Data"
		/// </summary>
		public override string SentenceDescription
		{
			get { return SENTENCE_DESCRIPTION; }
		}

		public DateTime SatelliteTime
		{
			get { return m_SatelliteTime; }
		}

		public bool IsFixed
		{
			get { return m_Fixed; }
		}

		public double Latitude
		{
			get { return m_Latitude; }
		}

		public DirectionIndicator LatitudeDirection
		{
			get { return m_LatitudeDirection; }
		}

		public double Longitude
		{
			get { return m_Longitude; }
		}

		public DirectionIndicator LongitudeDirection
		{
			get { return m_LongitudeDirection; }
		}

		public int NumberOfSatellitesUsed
		{
			get { return m_NumberOfSatellitesUsed; }
		}

		public double HDOP
		{
			get { return m_HDOP; }
		}

		public double Altitude
		{
			get { return m_Altitude; }
		}

		/// <summary>
		/// Check the checksum.
		/// </summary>
		public override bool HasValidData
		{
			get { return m_Checksum == CalculatedChecksum; }
		}

		private void Parse(string[] words)
		{ // -1,$GPGGA,202530.00,5109.0262,N,11401.8407,W,5,40,0.5,1097.36,M,-17.00,M,18,TSTR*61
			for (int i = 1; i < words.Length; ++i)
			{
				switch (i)
				{
					case 1:	// Time
						if (words[i].Trim().Length > 0)
						{
							// The time is read as hhmmss[.fff]: "202530.00" gives 20:25:30.
							// The digits after the dot, starting at character 7, are a fraction of
							// a second, so ".5" and ".50" give 500 ms.
							int nHour = int.Parse(words[i].Trim().Substring(0, 2));
							int nMinute = int.Parse(words[i].Trim().Substring(2, 2));
							int nSeconds = int.Parse(words[i].Trim().Substring(4, 2));
							int nMiliseconds = 0;
							if (words[i].Trim().Length > 7)
								nMiliseconds = int.Parse(words[i].Trim().Substring(7).PadRight(3, '0').Substring(0, 3));
							// The sentence's time is UTC; the date part is today's UTC date, not
							// from the sentence.
							DateTime dt = DateTime.UtcNow;
							m_SatelliteTime = new DateTime(dt.Year, dt.Month, dt.Day, nHour, nMinute, nSeconds, nMiliseconds);
						}
						break;
					case 2:	// Latitude
						if (words[i].Trim().Length > 0)
							m_Latitude = double.Parse(words[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 3:
						if (words[i].Trim().Length > 0)
						{
							// Any letter other than N or S leaves the direction at its default,
							// North.
							if (words[i].Trim() == "N")
								m_LatitudeDirection = DirectionIndicator.North;
							else if (words[i].Trim() == "S")
								m_LatitudeDirection = DirectionIndicator.South;
						}
						break;
					case 4:
						if (words[i].Trim().Length > 0)
							m_Longitude = double.Parse(words[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 5:
						if (words[i].Trim().Length > 0)
						{
							// Any letter other than E or W leaves the direction at its default,
							// North, not a longitude value.
							if (words[i].Trim() == "E")
								m_LongitudeDirection = DirectionIndicator.East;
							else if (words[i].Trim() == "W")
								m_LongitudeDirection = DirectionIndicator.West;
						}
						break;
					case 6:	// GPS Quality
						// Any quality value other than "0" or empty, including 5, counts as a fix.
						if (string.IsNullOrEmpty(words[i]) || words[i].Trim() == "0")
						{ // Fix not available.
							m_Fixed = false;
						}
						else
						{
							m_Fixed = true;
						}
						break;
					case 7: // Number of Satellite in use
						if (words[i].Trim().Length > 0)
							m_NumberOfSatellitesUsed = int.Parse(words[i]);
						break;
					case 8:	// HDOP
						if (words[i].Trim().Length > 0)
							m_HDOP = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 9:	// Altitude (Above sea level)
						// Only the altitude number is read; the unit word after it is ignored.
						if (words[i].Trim().Length > 0)
							m_Altitude = double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
						break;
					case 15:
						if (words[i].Trim().Length > 0)
							m_Checksum = int.Parse(words[i].Replace("\r", string.Empty), System.Globalization.NumberStyles.AllowHexSpecifier);
						break;
				}
			}
		}

		/// <summary>
		/// Determine if the sentence is a GPGGA sentence or not.
		/// </summary>
		public static bool IsValidSentence(string sentence)
		{
			if (string.IsNullOrEmpty(sentence))
				return false;
			if (!sentence.StartsWith(SENTENCE_ID))
				return false;
			return true;
		}
	}
}
