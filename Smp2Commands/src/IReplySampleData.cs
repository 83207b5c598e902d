/*
 * Declares the read-only view of one measurement sample: RMS and peak values per axis and in
 * total, their unit, a cursor frequency, an overrange flag, optional GPS data and a spectrum.
 */
using Physics;
using GeoLoc;

namespace Smp2Commands
{
    public interface IReplySampleData
    {
        long sys_tick { get; }
        float rms_total { get; }
        float rms_x { get; }
        float rms_y { get; }
        float rms_z { get; }
        float peak_total { get; }
        float peak_x { get; }
        float peak_y { get; }
        float peak_z { get; }
        FieldUnits.Units unit { get; }
        float f_cursor_hz { get; }
        bool probe_overrange { get; }
        bool has_gps_info { get; }
        GpsData gps_data { get; }
        Spectrum spectrum { get; }
    }
}
