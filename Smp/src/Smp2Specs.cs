using System.Collections.Generic;
using Firmware;
using Smp2Commands;
using USBClassLibrary;

namespace Smp
{
	/// <summary>
	/// Singleton class with various constants that are useful to clients when
	/// communicating with the spectrum analyzer.
	/// </summary>
	public static class Smp2Specs
	{
		/// <summary>
		/// Minimum firmware versions that enable each feature; compare them against the device
		/// version before sending the related commands.
		/// </summary>
		public static FwVersionNumber FW_VERSION_LICENSES = new FwVersionNumber(0, 20, 3);
		/// <summary>
		/// Limits reporting arrived in the same release as licenses.
		/// </summary>
		public static FwVersionNumber FW_VERSION_REPORTS_LIMITS =
			FW_VERSION_LICENSES;

		public static FwVersionNumber FEATURE_SET_LIMIT_AVAILABLE = new FwVersionNumber(0, 20, 4);

		public static FwVersionNumber FEATURE_MEASUREMENT_NAME = new FwVersionNumber(0, 20, 5);
		
		public static FwVersionNumber FEATURE_EXPANSION_BOARD_UPDATABLE = new FwVersionNumber(0, 20, 5);

		public static FwVersionNumber FEATURE_GPS_FRAMES_AVAILABLE = new FwVersionNumber(0, 21, 0);

		public static FwVersionNumber FEATURE_PEAK_PER_AXES = new FwVersionNumber(0, 21, 0);

		public static FwVersionNumber FW_VERSION_PROBES_REPORT_GAINS = new FwVersionNumber(0, 21, 0);

		public static FwVersionNumber FEATURE_BLOCK_DEVICE = new FwVersionNumber(0, 21, 1);

		/// <summary>
		/// 1.0.0 is newer than every 0.x entry above it.
		/// </summary>
		public static FwVersionNumber FEATURE_FREQUENCY_LOG = new FwVersionNumber(1, 0, 0);

		public static FwVersionNumber FEATURE_DELETE_ALL_DATA = new FwVersionNumber(1, 0, 0);

		public static FwVersionNumber FEATURE_DELETE_DATA_BY_ID = new FwVersionNumber(1, 13, 0);

		public static FwVersionNumber FEATURE_MEASUREMENT_STATS = new FwVersionNumber(1, 13, 0);

		public static FwVersionNumber FEATURE_PROBE_TEMPERATURE = new FwVersionNumber(1, 24, 0);

		public static FwVersionNumber FEATURE_GPS_BEST_ID_OK = new FwVersionNumber(1, 24, 0);

		public static FwVersionNumber FW_VERSION_GET_FFT_CMD_AVAILABLE = new FwVersionNumber(1, 41, 0);

		/// <summary>
		/// The spectrogram depends on the FFT command, so both share a version.
		/// </summary>
		public static FwVersionNumber MIN_FW_VERSION_FOR_SPECTROGRAM = FW_VERSION_GET_FFT_CMD_AVAILABLE;

		public static FwVersionNumber FW_VERSION_NAP_REBOOT = new FwVersionNumber(1, 43, 0);

		public static FwVersionNumber FEATURE_CONFIGURE_LCD_MODEL = new FwVersionNumber(1, 43, 0);

		public static FwVersionNumber FEATURE_ECHO = new FwVersionNumber(1, 43, 0);

		public static FwVersionNumber FEATURE_RESET_UI = new FwVersionNumber(1, 50, 0);

		public static FwVersionNumber FEATURE_MAX_HOLD_LENGTH = new FwVersionNumber(1, 50, 0);

		public static FwVersionNumber FEATURE_BROADBAND_AUTOZERO =
			new FwVersionNumber(1, 73, 0);

		/// <summary>
		/// List of colors to use for spatial maximum charts. HTML color strings.
		/// Repeats when more charts than colors.
		/// </summary>
		public static List<string> SpatialChartColumnsColors = new List<string>()
		{
			("0xFF9494"),	// Red
		("0x33D762"),	// Green
		("0x1008F7"),	// Blue
		("0xBC8422"),	// Ocre
		("0xD2D3B3"),	// Gray
		("0xFFBA35"),	// Yellow
		("0xE87C52"),	// Orange
		("0x9CE3D1"),	// Teal
		("0x6099C1"),	// slateblue
		("0xD9DE55"),	// olive, pale yellow/green
		("0xF1882B"),	// another orange (more saturated)
		("0xBA4286"),	// mauve
		};
	}
}
