using System.Globalization;

namespace LindenmayerTool
{
	public class SoundObject
	{
		//Base parameters
		public int Instrument;
		public float StartTime;
		public float Duration;
		public float Pitch;
		public float Volume;
		public float ParamC1;
		public float ParamC2;
		public float ParamC3;

		public SoundObject()
		{

		}

		public SoundObject( SoundObject s )
		{
			this.Instrument = s.Instrument;
			this.StartTime = s.StartTime;
			this.Duration = s.Duration;
			this.Pitch = s.Pitch;
			this.Volume = s.Volume;
			this.ParamC1 = s.ParamC1;
			this.ParamC2 = s.ParamC2;
			this.ParamC3 = s.ParamC3;
		}

		/// <summary>
		/// Writes one tab-separated score line: instrument numbers are shifted to start at 1, and
		/// times are divided by 1000, so StartTime 1500 is written as 1.5, with a point under any
		/// culture.
		/// </summary>
		public string ToScoreEvent()
		{
			string s = "";
			
			s += ("i" + ( Instrument + 1 ) + "\t");
			s += ( StartTime / 1000.0f ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( Duration / 1000.0f ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( Pitch ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( Volume ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( ParamC1 ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( ParamC2 ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( ParamC3 ).ToString( CultureInfo.InvariantCulture ) + "\t";
			s += ( "\r\n" );

			return s;
		}
	}
}
