using System.Collections.Generic;
using Utils;

namespace ProbeSpecs
{
    /// <summary>
    /// Per-model feature table. Models: WP10 (E and H field probe with FFT, used with the 400k
    /// expansion board), WP15/WP30 (tri-axial DC probe), PBP5 (pulsed-field probe); any other
    /// model is a broadband RF probe. Versions are the probe chip version; a wildcard (UNKNOWN,
    /// F1, HF_Ex, SMP2, PROBE_VERSION_LAST) stands for the newest version.
    /// </summary>
    public class ProbeFeatures
    {
        public enum Features
        {
            field_mode_change_support,
        }

        /// <summary>First probe version with max fast RMS (PBP5) and with the NONE limit.</summary>
        private const int VERSION_2 = 2;

        private Dictionary<Features, DataUtils.TriStateBool> _features = new Dictionary<Features, DataUtils.TriStateBool>();

        /// <summary>Unknown until SetModelDependantFeatures has set the feature.</summary>
        public DataUtils.TriStateBool HasFeature(Features f)
        {
            DataUtils.TriStateBool has;
            return _features.TryGetValue(f, out has) ? has : DataUtils.TriStateBool.Unknown;
        }

        /// <summary>
        /// Fills target for the model; an undefined probe leaves every feature unknown.
        /// </summary>
        public static void SetModelDependantFeatures(Probes.ProbeType type, ProbeVersion version, ProbeFeatures target)
        {
            if (type != Probes.ProbeType.Undefined)
            {
                // Switching the principal detector (RMS / max fast RMS) needs max fast RMS.
                target._features[Features.field_mode_change_support] =
                    hasFeatureMaxFastRMS(type, Value(version), ProbeNumbering.Id.UNKNOWN) ? DataUtils.TriStateBool.True : DataUtils.TriStateBool.False;
            }
        }

        private static ProbeNumbering.Id Value(ProbeNumbering n)
        {
            return ReferenceEquals(n, null) ? ProbeNumbering.Id.UNKNOWN : n.value;
        }

        private static bool VersionAtLeast(ProbeNumbering.Id version, int min)
        {
            return version == ProbeNumbering.Id.UNKNOWN || version >= ProbeNumbering.Id.F1 || (int)version >= min;
        }

        private static bool IsModel(Probes.ProbeType type, int model)
        {
            return Probes.Model(type) == model;
        }

        /// <summary>WP10, WP15 and PBP5 are low-frequency or DC probes; the rest are RF probes.</summary>
        private static bool IsRfProbe(Probes.ProbeType type)
        {
            return type != Probes.ProbeType.Undefined && !IsModel(type, Probes.MODEL_WP10) &&
                   !IsModel(type, Probes.MODEL_WP15) && type != Probes.ProbeType.PBP5;
        }

        /// <summary>
        /// FFT epochs are averaged arithmetically for the DC probe (signed axes); every other probe
        /// uses the quadratic (RMS) mean.
        /// </summary>
        public static bool hasFeatureArithmeticMean(Probes.ProbeType type, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return IsModel(type, Probes.MODEL_WP15);
        }

        /// <summary>Broadband autozero: RF probes from version 2 on.</summary>
        public static bool hasFeatureAutozero(Probes.ProbeType type, ProbeVersion version, ProbeClass pclass)
        {
            return IsRfProbe(type) && VersionAtLeast(Value(version), VERSION_2);
        }

        /// <summary>Plane-wave conversions (V/m, W/m², µT) hold only for the RF probes.</summary>
        public static bool hasFeatureFarField(Probes.ProbeType type)
        {
            return IsRfProbe(type);
        }

        /// <summary>E or H field selectable: WP10.</summary>
        public static bool hasFeatureFieldSelect(string serial)
        {
            return IsModel(Probes.getTypeFromSerial(serial), Probes.MODEL_WP10);
        }

        /// <summary>Static / variable field filtering: the DC probe.</summary>
        public static bool hasFeatureFieldType(string serial)
        {
            return IsModel(Probes.getTypeFromSerial(serial), Probes.MODEL_WP15);
        }

        /// <summary>1/10/25/100 Hz filter: WP10 and the DC probe.</summary>
        public static bool hasFeatureFilter(string serial)
        {
            Probes.ProbeType type = Probes.getTypeFromSerial(serial);
            return IsModel(type, Probes.MODEL_WP10) || IsModel(type, Probes.MODEL_WP15);
        }

        public static bool hasFeatureFilter(string serial, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return hasFeatureFilter(serial);
        }

        /// <summary>Gain modes FIXED and AUTO: WP10 and PBP5.</summary>
        public static bool hasFeatureGain(string serial, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            Probes.ProbeType type = Probes.getTypeFromSerial(serial);
            return IsModel(type, Probes.MODEL_WP10) || type == Probes.ProbeType.PBP5;
        }

        /// <summary>The LOW and HIGH limits: the RF probes.</summary>
        public static bool hasFeatureLimit(string serial, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return IsRfProbe(Probes.getTypeFromSerial(serial));
        }

        /// <summary>The NONE limit besides LOW and HIGH: RF probes from version 2 on.</summary>
        public static bool hasFeatureLimitNone(string serial, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return hasFeatureLimit(serial, version, pclass) && VersionAtLeast(version, VERSION_2);
        }

        /// <summary>Max fast RMS detector: PBP5 from version 2 on.</summary>
        public static bool hasFeatureMaxFastRMS(Probes.ProbeType type, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return type == Probes.ProbeType.PBP5 && VersionAtLeast(version, VERSION_2);
        }

        /// <summary>Peak detector: WP10 and PBP5.</summary>
        public static bool hasFeaturePeak(Probes.ProbeType type, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return IsModel(type, Probes.MODEL_WP10) || type == Probes.ProbeType.PBP5;
        }

        public static bool hasFeaturePeak(string serial, ProbeNumbering.Id version, ProbeNumbering.Id pclass)
        {
            return hasFeaturePeak(Probes.getTypeFromSerial(serial), version, pclass);
        }

        /// <summary>FFT span, mode and max-hold controls: the models with FFT spans (WP10).</summary>
        public static bool hasFeatureSpan(string serial)
        {
            return Probes.GetSpansAvailable(Probes.getTypeFromSerial(serial), null, null).Count > 0;
        }
    }
}
