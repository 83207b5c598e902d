namespace SMP2_reader.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx (the class Visual Studio generates for it). Strings
    /// follow CurrentUICulture or Culture when set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SMP2_reader.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string action
        {
            get { return ResourceManager.GetString("action", resourceCulture); }
        }

        internal static string activated
        {
            get { return ResourceManager.GetString("activated", resourceCulture); }
        }

        internal static string Address_is_incomplete
        {
            get { return ResourceManager.GetString("Address_is_incomplete", resourceCulture); }
        }

        internal static string are_you_sure
        {
            get { return ResourceManager.GetString("are_you_sure", resourceCulture); }
        }

        internal static string at
        {
            get { return ResourceManager.GetString("at", resourceCulture); }
        }

        internal static string Average
        {
            get { return ResourceManager.GetString("Average", resourceCulture); }
        }

        internal static string Average_interval
        {
            get { return ResourceManager.GetString("Average_interval", resourceCulture); }
        }

        internal static string Average_type
        {
            get { return ResourceManager.GetString("Average_type", resourceCulture); }
        }

        internal static string avg_interval_sec_or_span
        {
            get { return ResourceManager.GetString("avg_interval_sec_or_span", resourceCulture); }
        }

        internal static string avg_type_or_filter
        {
            get { return ResourceManager.GetString("avg_type_or_filter", resourceCulture); }
        }

        internal static string calculated_at
        {
            get { return ResourceManager.GetString("calculated_at", resourceCulture); }
        }

        internal static string Calculated_data_only_valid_in_far_field
        {
            get { return ResourceManager.GetString("Calculated_data_only_valid_in_far_field", resourceCulture); }
        }

        internal static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        internal static string Cancel_downloading_mark
        {
            get { return ResourceManager.GetString("Cancel_downloading_mark", resourceCulture); }
        }

        internal static string charging
        {
            get { return ResourceManager.GetString("charging", resourceCulture); }
        }

        internal static string Click_here_to_go_to_measurement
        {
            get { return ResourceManager.GetString("Click_here_to_go_to_measurement", resourceCulture); }
        }

        internal static string confirm_action_title
        {
            get { return ResourceManager.GetString("confirm_action_title", resourceCulture); }
        }

        internal static string confirm_app_close
        {
            get { return ResourceManager.GetString("confirm_app_close", resourceCulture); }
        }

        internal static string confirm_app_close_title
        {
            get { return ResourceManager.GetString("confirm_app_close_title", resourceCulture); }
        }

        internal static string confirm_erase_measurement
        {
            get { return ResourceManager.GetString("confirm_erase_measurement", resourceCulture); }
        }

        internal static string confirm_erase_snapshots
        {
            get { return ResourceManager.GetString("confirm_erase_snapshots", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap connected
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("connected", resourceCulture))); }
        }

        internal static string Connection_with_SMP2_lost_dot_Update_aborted
        {
            get { return ResourceManager.GetString("Connection_with_SMP2_lost_dot_Update_aborted", resourceCulture); }
        }

        internal static string Connection_with_SMP2_lost_dot_Update_may_be_incomplete
        {
            get { return ResourceManager.GetString("Connection_with_SMP2_lost_dot_Update_may_be_incomplete", resourceCulture); }
        }

        internal static string correction_factor
        {
            get { return ResourceManager.GetString("correction_factor", resourceCulture); }
        }

        internal static string date
        {
            get { return ResourceManager.GetString("date", resourceCulture); }
        }

        internal static string Date_colon
        {
            get { return ResourceManager.GetString("Date_colon", resourceCulture); }
        }

        internal static string DC_field
        {
            get { return ResourceManager.GetString("DC_field", resourceCulture); }
        }

        internal static string DC_value
        {
            get { return ResourceManager.GetString("DC_value", resourceCulture); }
        }

        internal static string DC_value_colon
        {
            get { return ResourceManager.GetString("DC_value_colon", resourceCulture); }
        }

        internal static string DC_values_in
        {
            get { return ResourceManager.GetString("DC_values_in", resourceCulture); }
        }

        internal static string description
        {
            get { return ResourceManager.GetString("description", resourceCulture); }
        }

        internal static string device_connected
        {
            get { return ResourceManager.GetString("device_connected", resourceCulture); }
        }

        internal static string device_not_connected
        {
            get { return ResourceManager.GetString("device_not_connected", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap disconnected
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("disconnected", resourceCulture))); }
        }

        internal static string Do_you_want_to_update
        {
            get { return ResourceManager.GetString("Do_you_want_to_update", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Down_arrow
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Down_arrow", resourceCulture))); }
        }

        internal static string erase_measurement_done
        {
            get { return ResourceManager.GetString("erase_measurement_done", resourceCulture); }
        }

        internal static string erase_measurement_empty
        {
            get { return ResourceManager.GetString("erase_measurement_empty", resourceCulture); }
        }

        internal static string erase_snapshots_done
        {
            get { return ResourceManager.GetString("erase_snapshots_done", resourceCulture); }
        }

        internal static string erase_snapshots_empty
        {
            get { return ResourceManager.GetString("erase_snapshots_empty", resourceCulture); }
        }

        internal static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        internal static string errorSendingCommand
        {
            get { return ResourceManager.GetString("errorSendingCommand", resourceCulture); }
        }

        internal static string ErrorUpdatingFirmware
        {
            get { return ResourceManager.GetString("ErrorUpdatingFirmware", resourceCulture); }
        }

        internal static string Export_done
        {
            get { return ResourceManager.GetString("Export_done", resourceCulture); }
        }

        internal static string f
        {
            get { return ResourceManager.GetString("f", resourceCulture); }
        }

        internal static string fast_RMS
        {
            get { return ResourceManager.GetString("fast_RMS", resourceCulture); }
        }

        internal static string FFTSaving
        {
            get { return ResourceManager.GetString("FFTSaving", resourceCulture); }
        }

        internal static string Field
        {
            get { return ResourceManager.GetString("Field", resourceCulture); }
        }

        internal static string Field_Peak
        {
            get { return ResourceManager.GetString("Field_Peak", resourceCulture); }
        }

        internal static string fieldType
        {
            get { return ResourceManager.GetString("fieldType", resourceCulture); }
        }

        internal static string File_0_is_already_opened_please_close_it_and_click_OK
        {
            get { return ResourceManager.GetString("File_0_is_already_opened_please_close_it_and_click_OK", resourceCulture); }
        }

        internal static string File_does_not_seem_to_exist
        {
            get { return ResourceManager.GetString("File_does_not_seem_to_exist", resourceCulture); }
        }

        internal static string file_name
        {
            get { return ResourceManager.GetString("file_name", resourceCulture); }
        }

        internal static string File_name_is_not_correct
        {
            get { return ResourceManager.GetString("File_name_is_not_correct", resourceCulture); }
        }

        internal static string Filter
        {
            get { return ResourceManager.GetString("Filter", resourceCulture); }
        }

        internal static string Filter_colon
        {
            get { return ResourceManager.GetString("Filter_colon", resourceCulture); }
        }

        internal static string Final_date
        {
            get { return ResourceManager.GetString("Final_date", resourceCulture); }
        }

        internal static string fixe
        {
            get { return ResourceManager.GetString("fixe", resourceCulture); }
        }

        internal static string fixed_window
        {
            get { return ResourceManager.GetString("fixed_window", resourceCulture); }
        }

        internal static string Freeze
        {
            get { return ResourceManager.GetString("Freeze", resourceCulture); }
        }

        internal static string Freq_colon
        {
            get { return ResourceManager.GetString("Freq_colon", resourceCulture); }
        }

        internal static string frequencies
        {
            get { return ResourceManager.GetString("frequencies", resourceCulture); }
        }

        internal static string Frequency_measured
        {
            get { return ResourceManager.GetString("Frequency_measured", resourceCulture); }
        }

        internal static string geocoding_CC3
        {
            get { return ResourceManager.GetString("geocoding_CC3", resourceCulture); }
        }

        internal static string geocoding_drag_full_screen
        {
            get { return ResourceManager.GetString("geocoding_drag_full_screen", resourceCulture); }
        }

        internal static string geocoding_simple3
        {
            get { return ResourceManager.GetString("geocoding_simple3", resourceCulture); }
        }

        internal static string GlobalPeakValue
        {
            get { return ResourceManager.GetString("GlobalPeakValue", resourceCulture); }
        }

        internal static string gps
        {
            get { return ResourceManager.GetString("gps", resourceCulture); }
        }

        internal static string GPS_position_is_missing
        {
            get { return ResourceManager.GetString("GPS_position_is_missing", resourceCulture); }
        }

        internal static string h
        {
            get { return ResourceManager.GetString("h", resourceCulture); }
        }

        internal static string Height
        {
            get { return ResourceManager.GetString("Height", resourceCulture); }
        }

        internal static string InformationTitle
        {
            get { return ResourceManager.GetString("InformationTitle", resourceCulture); }
        }

        internal static string Initial_date
        {
            get { return ResourceManager.GetString("Initial_date", resourceCulture); }
        }

        internal static string interval_sec
        {
            get { return ResourceManager.GetString("interval_sec", resourceCulture); }
        }

        internal static string la
        {
            get { return ResourceManager.GetString("la", resourceCulture); }
        }

        internal static string Last_average
        {
            get { return ResourceManager.GetString("Last_average", resourceCulture); }
        }

        internal static string Latitude
        {
            get { return ResourceManager.GetString("Latitude", resourceCulture); }
        }

        internal static string Limit
        {
            get { return ResourceManager.GetString("Limit", resourceCulture); }
        }

        internal static string Limit_calculated_at
        {
            get { return ResourceManager.GetString("Limit_calculated_at", resourceCulture); }
        }

        internal static string limit_value
        {
            get { return ResourceManager.GetString("limit_value", resourceCulture); }
        }

        internal static string Limit_value_upper
        {
            get { return ResourceManager.GetString("Limit_value_upper", resourceCulture); }
        }

        internal static string LimitUpper
        {
            get { return ResourceManager.GetString("LimitUpper", resourceCulture); }
        }

        internal static string lo
        {
            get { return ResourceManager.GetString("lo", resourceCulture); }
        }

        internal static string Location
        {
            get { return ResourceManager.GetString("Location", resourceCulture); }
        }

        internal static string Log_in_spatial_average_is_not_compatible_with_live_view
        {
            get { return ResourceManager.GetString("Log_in_spatial_average_is_not_compatible_with_live_view", resourceCulture); }
        }

        internal static string Longitude
        {
            get { return ResourceManager.GetString("Longitude", resourceCulture); }
        }

        internal static string lowest
        {
            get { return ResourceManager.GetString("lowest", resourceCulture); }
        }

        internal static string LowPowerMode
        {
            get { return ResourceManager.GetString("LowPowerMode", resourceCulture); }
        }

        internal static string Max_at
        {
            get { return ResourceManager.GetString("Max_at", resourceCulture); }
        }

        internal static string Max_fast_RMS
        {
            get { return ResourceManager.GetString("Max_fast_RMS", resourceCulture); }
        }

        internal static string Max_fast_RMS_values_in
        {
            get { return ResourceManager.GetString("Max_fast_RMS_values_in", resourceCulture); }
        }

        internal static string Max_FFT
        {
            get { return ResourceManager.GetString("Max_FFT", resourceCulture); }
        }

        internal static string Max_hold
        {
            get { return ResourceManager.GetString("Max_hold", resourceCulture); }
        }

        internal static string MaxFastRMS_not_compatible_with_control_center
        {
            get { return ResourceManager.GetString("MaxFastRMS_not_compatible_with_control_center", resourceCulture); }
        }

        internal static string maxHold
        {
            get { return ResourceManager.GetString("maxHold", resourceCulture); }
        }

        internal static string Maximum
        {
            get { return ResourceManager.GetString("Maximum", resourceCulture); }
        }

        internal static string Maximum_Peak
        {
            get { return ResourceManager.GetString("Maximum_Peak", resourceCulture); }
        }

        internal static string Measurement_information
        {
            get { return ResourceManager.GetString("Measurement_information", resourceCulture); }
        }

        internal static string Measurement_name
        {
            get { return ResourceManager.GetString("Measurement_name", resourceCulture); }
        }

        internal static string Measurement_not_compatible_with_control_center
        {
            get { return ResourceManager.GetString("Measurement_not_compatible_with_control_center", resourceCulture); }
        }

        internal static string Measurement_number_x_has_not_been_downloaded_completely
        {
            get { return ResourceManager.GetString("Measurement_number_x_has_not_been_downloaded_completely", resourceCulture); }
        }

        internal static string Measurement_number_x_is_empty
        {
            get { return ResourceManager.GetString("Measurement_number_x_is_empty", resourceCulture); }
        }

        internal static string Measurement_sent_control_center_correctly
        {
            get { return ResourceManager.GetString("Measurement_sent_control_center_correctly", resourceCulture); }
        }

        internal static string Measurement_time
        {
            get { return ResourceManager.GetString("Measurement_time", resourceCulture); }
        }

        internal static string MeasuresEmpty
        {
            get { return ResourceManager.GetString("MeasuresEmpty", resourceCulture); }
        }

        internal static string Minimum
        {
            get { return ResourceManager.GetString("Minimum", resourceCulture); }
        }

        internal static string name
        {
            get { return ResourceManager.GetString("name", resourceCulture); }
        }

        internal static string New_software_available
        {
            get { return ResourceManager.GetString("New_software_available", resourceCulture); }
        }

        internal static string no
        {
            get { return ResourceManager.GetString("no", resourceCulture); }
        }

        internal static string No_data_was_found
        {
            get { return ResourceManager.GetString("No_data_was_found", resourceCulture); }
        }

        internal static string No_measurement_associated
        {
            get { return ResourceManager.GetString("No_measurement_associated", resourceCulture); }
        }

        internal static string peak
        {
            get { return ResourceManager.GetString("peak", resourceCulture); }
        }

        internal static string Peak_colon
        {
            get { return ResourceManager.GetString("Peak_colon", resourceCulture); }
        }

        internal static string peak_values_in
        {
            get { return ResourceManager.GetString("peak_values_in", resourceCulture); }
        }

        internal static string Please_click_on_a_measurement_first
        {
            get { return ResourceManager.GetString("Please_click_on_a_measurement_first", resourceCulture); }
        }

        internal static string Please_connect_charger_and_disconnect_probe
        {
            get { return ResourceManager.GetString("Please_connect_charger_and_disconnect_probe", resourceCulture); }
        }

        internal static string please_connect_unit_to_download_samples
        {
            get { return ResourceManager.GetString("please_connect_unit_to_download_samples", resourceCulture); }
        }

        internal static string Please_ensure_the_zero_has_been_done
        {
            get { return ResourceManager.GetString("Please_ensure_the_zero_has_been_done", resourceCulture); }
        }

        internal static string Please_select_at_least_one_picture
        {
            get { return ResourceManager.GetString("Please_select_at_least_one_picture", resourceCulture); }
        }

        internal static string point
        {
            get { return ResourceManager.GetString("point", resourceCulture); }
        }

        internal static string Point_colon
        {
            get { return ResourceManager.GetString("Point_colon", resourceCulture); }
        }

        internal static string probe
        {
            get { return ResourceManager.GetString("probe", resourceCulture); }
        }

        internal static string Probe_frequencies
        {
            get { return ResourceManager.GetString("Probe_frequencies", resourceCulture); }
        }

        internal static string Probe_model
        {
            get { return ResourceManager.GetString("Probe_model", resourceCulture); }
        }

        internal static string Probe_serial
        {
            get { return ResourceManager.GetString("Probe_serial", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap processing_icon
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("processing_icon", resourceCulture))); }
        }

        internal static string Report
        {
            get { return ResourceManager.GetString("Report", resourceCulture); }
        }

        internal static string Resolution
        {
            get { return ResourceManager.GetString("Resolution", resourceCulture); }
        }

        internal static string RMS
        {
            get { return ResourceManager.GetString("RMS", resourceCulture); }
        }

        internal static string RMS_colon
        {
            get { return ResourceManager.GetString("RMS_colon", resourceCulture); }
        }

        internal static string RMS_values_in
        {
            get { return ResourceManager.GetString("RMS_values_in", resourceCulture); }
        }

        internal static string sample_id
        {
            get { return ResourceManager.GetString("sample_id", resourceCulture); }
        }

        internal static string samples
        {
            get { return ResourceManager.GetString("samples", resourceCulture); }
        }

        internal static string Screenshot
        {
            get { return ResourceManager.GetString("Screenshot", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap screenshotbutton1
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("screenshotbutton1", resourceCulture))); }
        }

        internal static string Screenshots_saved_succesfully
        {
            get { return ResourceManager.GetString("Screenshots_saved_succesfully", resourceCulture); }
        }

        internal static string sliding
        {
            get { return ResourceManager.GetString("sliding", resourceCulture); }
        }

        internal static string SMP2_firmware
        {
            get { return ResourceManager.GetString("SMP2_firmware", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap SMP2_frontal_Sin_Sonda_mesures_para_software
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SMP2_frontal_Sin_Sonda_mesures_para_software", resourceCulture))); }
        }

        internal static string SMP2_information
        {
            get { return ResourceManager.GetString("SMP2_information", resourceCulture); }
        }

        internal static string SMP2_serial
        {
            get { return ResourceManager.GetString("SMP2_serial", resourceCulture); }
        }

        internal static string SnapshotsEmpty
        {
            get { return ResourceManager.GetString("SnapshotsEmpty", resourceCulture); }
        }

        internal static string Software_version
        {
            get { return ResourceManager.GetString("Software_version", resourceCulture); }
        }

        internal static string Span
        {
            get { return ResourceManager.GetString("Span", resourceCulture); }
        }

        internal static string spatial
        {
            get { return ResourceManager.GetString("spatial", resourceCulture); }
        }

        internal static string Spatial_average
        {
            get { return ResourceManager.GetString("Spatial_average", resourceCulture); }
        }

        internal static string Start_logging
        {
            get { return ResourceManager.GetString("Start_logging", resourceCulture); }
        }

        internal static string Stop_logging
        {
            get { return ResourceManager.GetString("Stop_logging", resourceCulture); }
        }

        internal static string Summary
        {
            get { return ResourceManager.GetString("Summary", resourceCulture); }
        }

        internal static string t
        {
            get { return ResourceManager.GetString("t", resourceCulture); }
        }

        internal static string t_avg
        {
            get { return ResourceManager.GetString("t_avg", resourceCulture); }
        }

        internal static string t_p
        {
            get { return ResourceManager.GetString("t_p", resourceCulture); }
        }

        internal static string The_serial_number_of_this_device_does_not_exist_in_the_control_center_dot_Please_add_it_first_and_try_again_dot
        {
            get { return ResourceManager.GetString("The_serial_number_of_this_device_does_not_exist_in_the_control_center_dot_Please_add_it_first_and_try_again_dot", resourceCulture); }
        }

        internal static string this_measurement_has_been_already_erased
        {
            get { return ResourceManager.GetString("this_measurement_has_been_already_erased", resourceCulture); }
        }

        internal static string Time_per_point
        {
            get { return ResourceManager.GetString("Time_per_point", resourceCulture); }
        }

        internal static string Total_Peak_value
        {
            get { return ResourceManager.GetString("Total_Peak_value", resourceCulture); }
        }

        internal static string Total_Peak_value_colon
        {
            get { return ResourceManager.GetString("Total_Peak_value_colon", resourceCulture); }
        }

        internal static string Total_RMS_value
        {
            get { return ResourceManager.GetString("Total_RMS_value", resourceCulture); }
        }

        internal static string Total_RMS_value_colon
        {
            get { return ResourceManager.GetString("Total_RMS_value_colon", resourceCulture); }
        }

        internal static string Total_value_colon
        {
            get { return ResourceManager.GetString("Total_value_colon", resourceCulture); }
        }

        internal static string Unable_to_stop_measurement
        {
            get { return ResourceManager.GetString("Unable_to_stop_measurement", resourceCulture); }
        }

        internal static string Unfreeze
        {
            get { return ResourceManager.GetString("Unfreeze", resourceCulture); }
        }

        internal static string unit
        {
            get { return ResourceManager.GetString("unit", resourceCulture); }
        }

        internal static string units
        {
            get { return ResourceManager.GetString("units", resourceCulture); }
        }

        internal static string Units_Upper
        {
            get { return ResourceManager.GetString("Units_Upper", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap Up_arrow
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Up_arrow", resourceCulture))); }
        }

        internal static string Update_done
        {
            get { return ResourceManager.GetString("Update_done", resourceCulture); }
        }

        internal static string Uploading_firmware
        {
            get { return ResourceManager.GetString("Uploading_firmware", resourceCulture); }
        }

        internal static string value
        {
            get { return ResourceManager.GetString("value", resourceCulture); }
        }

        internal static string Value_colon
        {
            get { return ResourceManager.GetString("Value_colon", resourceCulture); }
        }

        internal static string values_in
        {
            get { return ResourceManager.GetString("values_in", resourceCulture); }
        }

        internal static string Verifying_firmware
        {
            get { return ResourceManager.GetString("Verifying_firmware", resourceCulture); }
        }

        internal static string Wait_for_the_data_to_be_deleted_This_may_take_a_while
        {
            get { return ResourceManager.GetString("Wait_for_the_data_to_be_deleted_This_may_take_a_while", resourceCulture); }
        }

        internal static string working_freq
        {
            get { return ResourceManager.GetString("working_freq", resourceCulture); }
        }

        internal static string Writing_firmware
        {
            get { return ResourceManager.GetString("Writing_firmware", resourceCulture); }
        }

        internal static string yes
        {
            get { return ResourceManager.GetString("yes", resourceCulture); }
        }
    }
}
