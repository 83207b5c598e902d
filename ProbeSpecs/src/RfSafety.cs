using Physics;

namespace ProbeSpecs
{
    public static class RfSafety
    {
        /// <summary>
        /// The detector whose value is the principal one. Max fast RMS when the flag asks for it
        /// and the probe has that detector. Otherwise the peak for a probe with a peak detector,
        /// measuring the field over time against a limit assessed on peaks (the ICNIRP 2010
        /// low-frequency guidelines and the PSA limits), and RMS in every other case.
        /// </summary>
        public static EmData.DetectorType GetRelevantDataSet(Probes.ProbeType type, Probes.DataType data, EmData.Filtering filtering, Limit.Id limit, bool fast_rms)
        {
            EmData.DetectorType detector = EmData.DetectorType.Rms;
            if (fast_rms && ProbeFeatures.hasFeatureMaxFastRMS(type, ProbeNumbering.Id.UNKNOWN, ProbeNumbering.Id.UNKNOWN))
            {
                detector = EmData.DetectorType.MaximumFastRms;
            }
            else if (ProbeFeatures.hasFeaturePeak(type, ProbeNumbering.Id.UNKNOWN, ProbeNumbering.Id.UNKNOWN) &&
                     data == Probes.DataType.FieldStrenght &&
                     (limit == Limit.Id.ICNIRP_2010_General_public_ElecField_LIMIT || limit == Limit.Id.LorvolinPsa || limit == Limit.Id.LorvolinPsaKeyless))
            {
                detector = EmData.DetectorType.Peak;
            }
            return detector;
        }
    }
}
