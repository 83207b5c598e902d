namespace ProbeSpecs
{
    /// <summary>
    /// Exposure limits (standards) a probe or measurement refers to.
    /// </summary>
    public class Limit
    {
        /// <summary>
        /// The number is the limit code the meter reports (probe info, licences, ref_limit) and the
        /// database stores (ref_limit_id). Spellings of one limit are aliases of one value.
        /// </summary>
        public enum Id
        {
            LIMIT_NOT_DEFINED = -1,
            UNDEFINED = LIMIT_NOT_DEFINED,
            NONE = 0,
            None = NONE,
            /// <summary>General public; the lower of the two limits of older probes.</summary>
            PUBLIC = 1,
            AccessPublic = PUBLIC,
            LOW = PUBLIC,
            /// <summary>Workers; the higher of the two limits of older probes.</summary>
            WORKERS = 2,
            AccessWorkers = WORKERS,
            HIGH = WORKERS,
            ICNIRP_2010_General_public_ElecField_LIMIT = 3,
            GuideLines_gb8702 = 4,
            StandardGB = GuideLines_gb8702,
            LorvolinPsa = 5,
            StandardPSA1 = LorvolinPsa,
            LorvolinPsaKeyless = 6,
            StandardPSA2 = LorvolinPsaKeyless,
            EMF = 7,
            /// <summary>The probe's own maximum (the meter's default reference).</summary>
            ProbeMax = 59,
            Not_Selectable = 60,
        }

        /// <summary>
        /// Readable name of the limit; a code without a name gives its number.
        /// </summary>
        public static string getName(Limit.Id id)
        {
            switch (id)
            {
                case Id.LIMIT_NOT_DEFINED: return "Not defined";
                case Id.NONE: return "None";
                case Id.PUBLIC: return "General public";
                case Id.WORKERS: return "Workers";
                case Id.ICNIRP_2010_General_public_ElecField_LIMIT: return "ICNIRP 2010 general public (E field)";
                case Id.GuideLines_gb8702: return "GB 8702 - GB/T 37130";
                case Id.LorvolinPsa: return "PSA";
                case Id.LorvolinPsaKeyless: return "PSA Keyless entry";
                case Id.EMF: return "EMF";
                case Id.ProbeMax: return "Probe maximum";
                case Id.Not_Selectable: return "Not selectable";
                default: return ((int)id).ToString();
            }
        }
    }
}
