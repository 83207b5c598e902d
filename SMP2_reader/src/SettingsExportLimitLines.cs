/*
 * Lists the limit lines offered for export as label and Limit.Id pairs, and stores the user's
 * choice in the ExportLimitLines setting as id names each followed by ";". For example,
 * StandardPSA1 and StandardGB are saved as "StandardPSA1;StandardGB;".
 */
using ProbeSpecs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SMP2_reader
{
    // Current list of limits that can be exported
    class SettingsExportLimitLines
    {
        public List<Tuple<String, Limit.Id>> available = new List<Tuple<String, Limit.Id>>();

        public SettingsExportLimitLines()
        {
            available.Add(new Tuple<String, Limit.Id>("PSA", Limit.Id.StandardPSA1));
            available.Add(new Tuple<String, Limit.Id>("PSA Keyless entry", Limit.Id.StandardPSA2));
            available.Add(new Tuple<String, Limit.Id>("GB 8702 - GB/T 37130", Limit.Id.StandardGB));
        }

        internal bool IsToBeExported(Limit.Id id)
        {
            // The trailing ";" is appended before matching, because the setting holds names joined
            // this way and not a list.
            String full_tag = id.ToString() + ";";
            return Properties.Settings.Default.ExportLimitLines.Contains(full_tag);
        }

        /// <summary>
        /// Overwrites the whole setting, so limits left out of the list are deselected.
        /// </summary>
        internal void SaveLimitsToExport(List<Limit.Id> limits_to_export)
        {
            StringBuilder sb = new StringBuilder();
            foreach(Limit.Id limit in limits_to_export)
            {
                sb.Append(limit.ToString());
                sb.Append(";");
            }

            Properties.Settings.Default.ExportLimitLines = sb.ToString();
        }
    }
}
