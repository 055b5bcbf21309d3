/*
 * Carries the outcome of a finished calibration to event handlers as two debug flags and two
 * status strings. The flags start false, and the status strings stay null until a caller sets
 * them.
 */
using System;


namespace Agilent.Velmevio.Apps.SATA6G
{
	/// <summary>
	/// This class holds the calibration and interpolation status of a completed calibration
	/// </summary>
	public class CalibrationCompleteEventArgs : System.EventArgs
	{
		private bool mDebugThreshold = false;
		private bool mDebugInterpolationMode = false;
		/// <summary>
		/// Free-form status text with no format checked by this class.
		/// </summary>
		private string mCalibrationStatus;
		private string mInterpolationStatus;

		public bool DebugThreshold
		{
			get
			{
				return this.mDebugThreshold;
			}
			set
			{
				this.mDebugThreshold = value;
			}

		}

		public bool DebugInterpolationMode
		{
			get
			{
				return this.mDebugInterpolationMode;
			}
			set
			{
				this.mDebugInterpolationMode = value;
			}

		}


		public string CalibrationStatus
		{
			get
			{
				return this.mCalibrationStatus;
			}
			set
			{
				this.mCalibrationStatus = value;
			}
		}

		public string InterpolationStatus
		{
			get
			{
				return this.mInterpolationStatus;
			}
			set
			{
				this.mInterpolationStatus = value;
			}
		}

	}
}
