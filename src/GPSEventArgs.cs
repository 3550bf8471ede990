using System;
using GaiaExtender_GPS.Sentences;

namespace GaiaExtender_GPS
{
	/// <summary>
	/// A line as it came from the GPS device.
	/// </summary>
	public class SentenceEventArgs : EventArgs
	{
		private string m_Sentence;
		/// <summary>
		/// A line as it came from the GPS device.
		/// </summary>
		public SentenceEventArgs(string sentence)
		{
			m_Sentence = sentence;
		}

		/// <summary>
		/// The line.
		/// </summary>
		public string Sentence
		{
			get { return m_Sentence; }
		}
	}

	/// <summary>
	/// A sentence that was parsed.
	/// </summary>
	public class SentenceParsedEventArgs : EventArgs
	{
		private SentenceBase m_Sentence;
		/// <summary>
		/// A sentence that was parsed.
		/// </summary>
		public SentenceParsedEventArgs(SentenceBase sentence)
		{
			m_Sentence = sentence;
		}

		/// <summary>
		/// The parsed sentence.
		/// </summary>
		public SentenceBase Sentence
		{
			get { return m_Sentence; }
		}
	}

	/// <summary>
	/// The position changed.
	/// </summary>
	public class PositionChangedEventArgs : EventArgs
	{
		private Position m_Position;
		/// <summary>
		/// The position changed.
		/// </summary>
		public PositionChangedEventArgs(Position position)
		{
			m_Position = position;
		}

		/// <summary>
		/// The new position.
		/// </summary>
		public Position Position
		{
			get { return m_Position; }
		}
	}

	/// <summary>
	/// The speed changed.
	/// </summary>
	public class SpeedChangedEventArgs : EventArgs
	{
		private Speed m_Speed;
		/// <summary>
		/// The speed changed.
		/// </summary>
		public SpeedChangedEventArgs(Speed speed)
		{
			m_Speed = speed;
		}

		/// <summary>
		/// The new speed.
		/// </summary>
		public Speed Speed
		{
			get { return m_Speed; }
		}
	}

	/// <summary>
	/// The course changed.
	/// </summary>
	public class CourseChangedEventArgs : EventArgs
	{
		private double m_Course;
		/// <summary>
		/// The course changed.
		/// </summary>
		public CourseChangedEventArgs(double course)
		{
			m_Course = course;
		}

		/// <summary>
		/// The new course in degrees true.
		/// </summary>
		public double Course
		{
			get { return m_Course; }
		}
	}

	/// <summary>
	/// The altitude changed.
	/// </summary>
	public class AltitudeChangedEventArgs : EventArgs
	{
		private double m_Altitude;
		/// <summary>
		/// The altitude changed.
		/// </summary>
		public AltitudeChangedEventArgs(double altitude)
		{
			m_Altitude = altitude;
		}

		/// <summary>
		/// The new altitude above sea level.
		/// </summary>
		public double Altitude
		{
			get { return m_Altitude; }
		}
	}

	/// <summary>
	/// The PDOP changed.
	/// </summary>
	public class PDOPChangedEventArgs : EventArgs
	{
		private double m_PDOP;
		/// <summary>
		/// The PDOP changed.
		/// </summary>
		public PDOPChangedEventArgs(double pdop)
		{
			m_PDOP = pdop;
		}

		/// <summary>
		/// The new PDOP.
		/// </summary>
		public double PDOP
		{
			get { return m_PDOP; }
		}
	}

	/// <summary>
	/// The HDOP changed.
	/// </summary>
	public class HDOPChangedEventArgs : EventArgs
	{
		private double m_HDOP;
		/// <summary>
		/// The HDOP changed.
		/// </summary>
		public HDOPChangedEventArgs(double hdop)
		{
			m_HDOP = hdop;
		}

		/// <summary>
		/// The new HDOP.
		/// </summary>
		public double HDOP
		{
			get { return m_HDOP; }
		}
	}

	/// <summary>
	/// The VDOP changed.
	/// </summary>
	public class VDOPChangedEventArgs : EventArgs
	{
		private double m_VDOP;
		/// <summary>
		/// The VDOP changed.
		/// </summary>
		public VDOPChangedEventArgs(double vdop)
		{
			m_VDOP = vdop;
		}

		/// <summary>
		/// The new VDOP.
		/// </summary>
		public double VDOP
		{
			get { return m_VDOP; }
		}
	}

	/// <summary>
	/// The number of satellites in view or used changed.
	/// </summary>
	public class NumberOfSatellitesChangedEventArgs : EventArgs
	{
		private int m_NumberOfSatellitesInView;
		private int m_NumberOfSatellitesUsed;
		/// <summary>
		/// The number of satellites in view or used changed.
		/// </summary>
		public NumberOfSatellitesChangedEventArgs(int numberOfSatellitesInView, int numberOfSatellitesUsed)
		{
			m_NumberOfSatellitesInView = numberOfSatellitesInView;
			m_NumberOfSatellitesUsed = numberOfSatellitesUsed;
		}

		/// <summary>
		/// The number of satellites in view.
		/// </summary>
		public int NumberOfSatellitesInView
		{
			get { return m_NumberOfSatellitesInView; }
		}

		/// <summary>
		/// The number of satellites used in the fix.
		/// </summary>
		public int NumberOfSatellitesUsed
		{
			get { return m_NumberOfSatellitesUsed; }
		}
	}

	/// <summary>
	/// A satellite was acquired, changed or lost.
	/// </summary>
	public class SatelliteEventArgs : EventArgs
	{
		private Satellite m_Satellite;
		/// <summary>
		/// A satellite was acquired, changed or lost.
		/// </summary>
		public SatelliteEventArgs(Satellite satellite)
		{
			m_Satellite = satellite;
		}

		/// <summary>
		/// The satellite.
		/// </summary>
		public Satellite Satellite
		{
			get { return m_Satellite; }
		}
	}
}
