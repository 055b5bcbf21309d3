namespace Agilent.Velmevio.Apps.SATA6G
{
	using System;
	using System.Windows.Forms;
    using System.IO;
	using System.Xml.Serialization;

	using AgtAppUtilClass;
	using TestStepLib;
    using TestStep = TestStepLib.Steps.TestStep;

	/// <summary>
	/// Provides reading a channel's waveform from the scope and writing it to a file.
	/// </summary>
	public class GetWaveform : TestStep
	{
		double[] arWaveform;
		double[] arTime;

		/// <summary>
		/// Returns an array containing the waveform's wave values
		/// </summary>
		/// <returns></returns>
		public double[] GetWaveformArray( )
        {
			return this.arWaveform;
		}
		
		/// <summary>
		/// Returns an array containing the waveform's time values
		/// </summary>
		/// <returns></returns>
		public double[] GetTimeArray( )
        {
			return this.arTime;
		}
	
		/// <summary>
		/// Returns an array containing the wave values on the specified channel.
		/// </summary>
		/// <param name="Scope"></param>
		/// <param name="strChan_p"></param>
		/// <returns></returns>
		public double[] ReadWaveform(Sicl Scope, string strChan_p )
        {
			Scope.Output( ":SYSTEM:HEADER OFF" );
			Scope.Output( ":wav:source " + strChan_p );
            // 16-bit little-endian samples, which matches BitConverter.ToInt16 on Windows.
            Scope.Output( ":WAV:BYT LSBF");
			Scope.Output( ":WAV:FORM WORD");
			
			//get Y-axis characteristics
			double YOR  = Convert.ToDouble( Scope.Query(":waveform:yor?") );
			double YINC = Convert.ToDouble( Scope.Query(":waveform:yinc?") );
			double YREF = Convert.ToDouble( Scope.Query(":waveform:yref?") );
			
			//get X-axis characteristics
			double XOR  = Convert.ToDouble( Scope.Query(":waveform:xor?") );
			double XINC = Convert.ToDouble( Scope.Query(":waveform:xinc?") );
			double XREF = Convert.ToDouble( Scope.Query(":waveform:xref?") );
			
			int numPoints = Convert.ToInt32( Scope.Query(":wav:poin?") );
			arWaveform = new double[numPoints];
			Scope.Output( ":WAVeform:DATA?" );
			byte value = Scope.ReadByte();
			// IEEE 488.2 definite block header: '#', a digit count, then the byte count in that
			// many digits.
			if ( value == Convert.ToInt32('#') )
            {
				value = Scope.ReadByte();
				int numDigits = value - 0x30; //0x30 = 48
				string strLength = Scope.ReadString(numDigits);
				// One extra byte is read so the trailing terminator is also consumed.
				int numBytes = Convert.ToInt32(strLength) + 1;
				int returnCount = 0;
				byte[] bdata = Scope.ReadBinary(numBytes, ref returnCount);
				// Arrays are sized from the bytes actually received; e.g. 2001 bytes give 1000
				// samples.
				arWaveform = new double[returnCount/2];
				arTime = new double[returnCount/2];
				// The loop is bounded by the declared length, so a short read would index past the
				// arrays.
				for ( int i = 0; i < numBytes - 1; i+=2 ) 
                {
					arWaveform[i/2] = BitConverter.ToInt16(bdata, i);
					// Scaled value = (code - YREF) * YINC + YOR; e.g. code 100, YREF 0, YINC
					// 0.001, YOR 0 gives 0.1 V.
					arWaveform[i/2] = ( arWaveform[i/2] - YREF )*YINC + YOR;
					arTime[i/2] = ( i/2 - XREF )*XINC + XOR;
				}
			}
				
			string result = "410";
			// Drains the scope error queue until it reports "0\n"; a reply in any other form keeps
			// the loop running.
			while ( result != "0\n" ) 
            {
				result = Scope.Query("SYST:ERR?");
			}
			return arWaveform;
		}

		/// <summary>
		/// Creates a tab-delimited file with the time and wave values in the specified path.
		/// </summary>
		/// <param name="strFilepath_p"></param>
		/// <param name="strFilename_p"></param>
		/// <param name="arData_p"></param>
		/// <param name="arTime_p"></param>
		public void writeWaveformToFile(string strFilepath_p, string strFilename_p, double[] arData_p, double[] arTime_p)
		{
			if( !Directory.Exists(strFilepath_p) )
            {
				Directory.CreateDirectory(strFilepath_p);
			}
			
			// The path and filename are joined directly, so strFilepath_p must end with a
			// separator.
			using( StreamWriter writer = File.CreateText(strFilepath_p + strFilename_p) ) 
            {
				//print out the data
				for ( int i = 0; i < arData_p.Length; i++ )
                {
					// arTime_p must be at least as long as arData_p.
					writer.WriteLine(arTime_p[i] + "\t" + arData_p[i]);
				}
				writer.Close();
			}
		}
	}
}
