/*
 * Fills the measurement detail view for the item selected in listViewMeasurement, and handles
 * clicks and selection in the snapshot list. GUI_FillSampleHeader reads the selected item's Tag
 * and swaps in either the temporal or the FFT information control. It fills that control, then
 * passes the item's coordinates to UpdateMapMeasurement, which formats them and calls a script in
 * the embedded browser. A mouse-down on a snapshot row records _lineSnapshotsSelected, may ask the
 * device which measurement a sample belongs to, and shows the picture; OnQueryMeasureIdComplete
 * then selects the matching measurement row. While a download runs, a progress bar value below 100
 * blocks new clicks, and the selection handler keeps the recorded row selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace SMP2_reader
{
    public partial class Smp2Reader
    {
        /// <summary>
        /// Expects _ItemMeasureSelected, _ItemMeasureSelectedIndex and _ItemMeasureSelectedTag to
        /// describe the same row, with a Tag of type infoListViewMeasurement. The probe is read
        /// from the data table by index, while the other header fields come from the item's
        /// sub-items, looked up by column key.
        /// </summary>
        private void GUI_FillSampleHeader()
        {
            string probe = _measurementDataTable.Rows[_ItemMeasureSelectedIndex]["probe"].ToString();

            textBoxValuesHeaderProbe.Text = probe;
            textBoxValuesHeaderFrequencies.Text = _ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("frequencies")].Text;

            // Non-FFT items get a label chosen in priority order: a peak principal value comes
            // first (labelled max fast RMS when fastRMS is set), then a DC principal value,
            // otherwise RMS. The unit string from the Tag is appended in every case.
            if (infoListViewMeasurement.getMeasDataType(_ItemMeasureSelected) != ProbeSpecs.Probes.DataType.FFT)
            {
                // Next two lines to allow show Fast RMS in Max values in
                if (infoListViewMeasurement.isPeakValuePrincipalValue(_ItemMeasureSelected))
                {
                    if (_ItemMeasureSelectedTag.fastRMS)
                    {
                        Utils.GuiUtils.SetText(labelHeaderRMSorPeak, Properties.Resources.Max_fast_RMS_values_in + " " + Physics.FieldUnits.GetUnitString(((infoListViewMeasurement)_ItemMeasureSelected.Tag).units));
                    }
                    else
                    {
                        Utils.GuiUtils.SetText(labelHeaderRMSorPeak, Properties.Resources.peak_values_in + " " + Physics.FieldUnits.GetUnitString(((infoListViewMeasurement)_ItemMeasureSelected.Tag).units));
                    }
                    
                }
                else if (infoListViewMeasurement.isDCValuePrincipalValue(_ItemMeasureSelected))
                {
                    Utils.GuiUtils.SetText(labelHeaderRMSorPeak, Properties.Resources.DC_values_in + " " + Physics.FieldUnits.GetUnitString(((infoListViewMeasurement)_ItemMeasureSelected.Tag).units));
                }
                else
                {
                    Utils.GuiUtils.SetText(labelHeaderRMSorPeak, Properties.Resources.RMS_values_in + " " + Physics.FieldUnits.GetUnitString(((infoListViewMeasurement)_ItemMeasureSelected.Tag).units));
                }
                

                // The panel shows one information control at a time: whatever sits at index 0 is
                // removed and the temporal control is added, so moving between FFT and non-FFT
                // items swaps the two views.
                panelMeasurementInformation.Controls.RemoveAt(0);
                panelMeasurementInformation.Controls.Add(_MeasurementTemporalInformation);

                _MeasurementTemporalInformation.setSamplingMode(infoListViewMeasurement.getMeasSamplingMode(_ItemMeasureSelected));
                _MeasurementTemporalInformation.isFastRMS(_ItemMeasureSelectedTag.fastRMS);
                _MeasurementTemporalInformation.avgTypeValue = _ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("avg_type")].Text;
                _MeasurementTemporalInformation.avgIntervalValue = _ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("avg_interval_sec")].Text;

                try
                {
                    // min and max use double.MaxValue and double.MinValue as "no value" markers,
                    // so an item with no recorded extremes shows empty boxes rather than those
                    // extreme doubles.
                    if (_ItemMeasureSelectedTag.min != double.MaxValue)
                    {
                        _MeasurementTemporalInformation.minValue = _ItemMeasureSelectedTag.min.ToString();
                    }
                    else
                    {
                        _MeasurementTemporalInformation.minValue = "";
                    }

                    if (_ItemMeasureSelectedTag.max != double.MinValue)
                    {
                        _MeasurementTemporalInformation.maxValue = _ItemMeasureSelectedTag.max.ToString();
                    }
                    else
                    {
                        _MeasurementTemporalInformation.maxValue = "";
                    }
                }
                catch
                {
                    // Any exception while filling min or max blanks both boxes together.
                    _MeasurementTemporalInformation.minValue = "";
                    _MeasurementTemporalInformation.maxValue = "";
                }


                // Last average stays blank for peak-principal items and when lastAvg is NaN;
                // otherwise it is converted from the default unit to the nat unit before display.
                if (infoListViewMeasurement.isPeakValuePrincipalValue(_ItemMeasureSelected) || double.IsNaN(((infoListViewMeasurement)_ItemMeasureSelected.Tag).lastAvg))
                {
                    _MeasurementTemporalInformation.lastAvgValue = "";
                }
                else
                {
                    _MeasurementTemporalInformation.lastAvgValue = Physics.FieldUnits.convertFieldFromDefaultUnit(((infoListViewMeasurement)_ItemMeasureSelected.Tag).lastAvg, Physics.FieldUnits.Units.nat).ToString();
                }

                // A filter of 0 shows DC for a DC field type and stays empty otherwise; any other
                // value is shown through FormatFrequency.
                if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).filter == 0)
                {
                    if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).fieldType == Physics.EmData.Filtering.field_dc)
                    {
                        _MeasurementTemporalInformation.filterValue = "DC";
                    }
                    else
                    {
                        _MeasurementTemporalInformation.filterValue = "";
                    }
                }
                else
                {
                    _MeasurementTemporalInformation.filterValue = Utils.StringUtils.FormatFrequency(((infoListViewMeasurement)_ItemMeasureSelected.Tag).filter);
                }                              

            }
            else // is FFT
            {
                Utils.GuiUtils.SetText(labelHeaderRMSorPeak, Properties.Resources.values_in + " " + Physics.FieldUnits.GetUnitString(((infoListViewMeasurement)_ItemMeasureSelected.Tag).units));

                panelMeasurementInformation.Controls.RemoveAt(0);
                panelMeasurementInformation.Controls.Add(_MeasurementFFTInformation);

                if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).max != double.MinValue)
                {
                    _MeasurementFFTInformation.maxValue = ((infoListViewMeasurement)_ItemMeasureSelected.Tag).max.ToString();
                }
                else
                {
                    _MeasurementFFTInformation.maxValue = "";
                }

                if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).maxFrequency != double.MinValue)
                {
                    _MeasurementFFTInformation.maxFrequency = String.Format(new Utils.FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)_ItemMeasureSelected.Tag).maxFrequency);
                }
                else
                {
                    _MeasurementFFTInformation.maxFrequency = "";
                }

                // The global figure depends on the limit. With a limit other than NONE or EMF, the
                // FFT peak is shown and mode 1 selected; otherwise the FFT RMS is shown with mode
                // 0. A NaN in the chosen value leaves the text empty.
                if ((((infoListViewMeasurement)_ItemMeasureSelected.Tag).limit != ProbeSpecs.Limit.Id.NONE) && (((infoListViewMeasurement)_ItemMeasureSelected.Tag).limit != ProbeSpecs.Limit.Id.EMF))
                {
                    if(!double.IsNaN(((infoListViewMeasurement)_ItemMeasureSelected.Tag).FFTpeakValue))
                    {
                     _MeasurementFFTInformation.globalValue = ((infoListViewMeasurement)_ItemMeasureSelected.Tag).FFTpeakValue.ToString();   
                    }
                    else
                    {
                        _MeasurementFFTInformation.globalValue = "";
                    }

                    _MeasurementFFTInformation.setGlobalValue(1);                    
                }
                else
                {
                    if (!double.IsNaN(((infoListViewMeasurement)_ItemMeasureSelected.Tag).FFTrmsValue))
                    {
                        _MeasurementFFTInformation.globalValue = ((infoListViewMeasurement)_ItemMeasureSelected.Tag).FFTrmsValue.ToString();
                    }
                    else
                    {
                        _MeasurementFFTInformation.globalValue = "";
                    }

                    _MeasurementFFTInformation.setGlobalValue(0);                    
                }

                // A DC field type overrides the mode chosen above with mode 2, and keeps the value
                // text already set.
                if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).fieldType == Physics.EmData.Filtering.field_dc)
                {
                    _MeasurementFFTInformation.setGlobalValue(2);
                }

                _MeasurementFFTInformation.spanValue = String.Format(new Utils.FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)_ItemMeasureSelected.Tag).span);

                if (((infoListViewMeasurement)_ItemMeasureSelected.Tag).fieldType == Physics.EmData.Filtering.field_dc)
                {
                    _MeasurementFFTInformation.filterValue = "DC";
                }
                else
                {
                    // Unlike the temporal branch, a zero filter is still formatted here; only a DC
                    // field type shows DC.
                    _MeasurementFFTInformation.filterValue = String.Format(new Utils.FrequencyFormatProvider(), "{0:f}", ((infoListViewMeasurement)_ItemMeasureSelected.Tag).filter);
                }   

            }


            UpdateMapMeasurement(((infoListViewMeasurement)_ItemMeasureSelected.Tag).longitude, ((infoListViewMeasurement)_ItemMeasureSelected.Tag).latitude);

            // Only a gps cell still holding "-" is rewritten. It becomes yes or no depending on
            // whether the longitude is a number, while UpdateMapMeasurement tests latitude
            // instead.
            if (_ItemMeasureSelected.SubItems[listViewMeasurement.Columns.IndexOfKey("gps")].Text == "-") // if we have not our geolocalization we show as we have
            {
                if (double.IsNaN(((infoListViewMeasurement)_ItemMeasureSelected.Tag).longitude))
                {
                    Utils.GuiUtils.SetText(listViewMeasurement, _ItemMeasureSelectedIndex, listViewMeasurement.Columns.IndexOfKey("gps"), Properties.Resources.no);
                }
                else
                {
                    Utils.GuiUtils.SetText(listViewMeasurement, _ItemMeasureSelectedIndex, listViewMeasurement.Columns.IndexOfKey("gps"), Properties.Resources.yes);
                }
            }
        }

        /// <summary>
        /// Only latitude is tested for NaN. A valid latitude formats both coordinates with the
        /// gla/glo prefixes plus the GPS_format setting, and passes longitude, latitude, the zoom
        /// setting and true to the page's codeLocation script. The script call is skipped while the
        /// browser has no document, but the text boxes are still filled.
        /// </summary>
        private void UpdateMapMeasurement(double longitude, double latitude)
        {
            if (!double.IsNaN(latitude))
            {
                textBoxValuesHeaderLatitude.Text = String.Format(new GeoLoc.GPSFormatProvider(), "{0:gla" + Properties.Settings.Default.GPS_format + "}", latitude);
                textBoxValuesHeaderLongitude.Text = String.Format(new GeoLoc.GPSFormatProvider(), "{0:glo" + Properties.Settings.Default.GPS_format + "}", longitude);
                
                object[] theArgs = new object[4];
                theArgs[0] = longitude;
                theArgs[1] = latitude;
                theArgs[2] = Properties.Settings.Default.googleMapsZoom;
                theArgs[3] = true;

                if (webBrowserMeasurementInformation.Document != null)
                {
                    webBrowserMeasurementInformation.Document.InvokeScript("codeLocation", theArgs);
                }
            }
            else
            {
                // With no position, the boxes are cleared and the browser refreshed only when
                // latitude text is present, so repeated selections of items without a position do
                // not reload the page each time.
                if (textBoxValuesHeaderLatitude.Text != "")
                {
                    textBoxValuesHeaderLatitude.Text = "";
                    textBoxValuesHeaderLongitude.Text = "";
                    webBrowserMeasurementInformation.Refresh();
                }
            }
        }

        /// <summary>
        /// Does nothing until the mouse-down handler has recorded a snapshot row. During a
        /// measurement download, any deselection of the recorded row is undone by focusing the list
        /// and reselecting it, which pins the selection to the row being fetched.
        /// </summary>
        private void listViewSnapshots_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (_lineSnapshotsSelected == -1)
            {
                return;
            }

            if (_MeasurementDownloadInProgress)
            {
                if (!((ListView)sender).Items[_lineSnapshotsSelected].Selected)
                {
                    ((ListView)sender).Focus();
                    ((ListView)sender).Items[_lineSnapshotsSelected].Selected = true;
                }
            }
        }

        private void listViewSnapshots_MouseDown(object sender, MouseEventArgs e)
        {
            // These defaults apply when sender is null: column 1 of row 0, so the first snapshot's
            // picture is shown.
            int index = 0;
            int row_index = 0;

            if (sender == null)
            {
                index = 1; // after idle
            }
            else
            {
                Point p = ((ListView)sender).PointToClient(Control.MousePosition);
                ListViewHitTestInfo t = ((ListView)sender).HitTest(p);

                if (t.Item == null)
                {
                    return;
                }

                index = t.Item.SubItems.IndexOf(t.SubItem);
                row_index = t.Item.Index;
            }

            // A progress value below 100 means a download is still running, so the click is
            // ignored and the recorded row does not change.
            if(toolStripProgressBarDownload.Value < 100)
            {
                return;
            }
            
            // The row is recorded before the column switch, so even a column-0 click, which
            // returns without loading a picture, moves _lineSnapshotsSelected.
            _lineSnapshotsSelected = row_index;

            switch (index)
            {

                case 0:
                    return;
	
                
	            case 4:
                    

                    // Column 4 also asks for the measurement owning this sample, and the answer
                    // arrives in OnQueryMeasureIdComplete. A sample id of "0" skips the query. The
                    // picture is shown afterwards in either case.
                    string sample_id = listViewSnapshots.Items[_lineSnapshotsSelected].SubItems[listViewSnapshots.Columns.IndexOfKey("sample_id")].Text;
                    if (sample_id != "0")
                    {
                        _smp.user_data.GetMeasurementIdFromSampleId(sample_id, new EventHandler<Smp.DataGotEventArgs>(OnQueryMeasureIdComplete), 2000);                       
                    }                    
                    break;

            }

            pictureBoxScreenshotsShowPicture();
        }

        private void OnTableMeasurementProfileComplete(object sender, Smp.DataGotEventArgs event_args)
        {
            // Continues only for a data-table result that arrives off the UI thread while
            // tabPageLive still exists and has a handle; a call made on the UI thread returns
            // here.
            if (!event_args.is_datatable || tabPageLive.IsDisposed || !tabPageLive.IsHandleCreated || !tabPageLive.InvokeRequired)
            {
                return;
            }

            tabPageLive.Invoke(new MethodInvoker(() =>
            {
                
            }));
        }

        private void OnQueryMeasureIdComplete(object sender, Smp.DataGotEventArgs event_args)
        {
            // A string result carries the measurement id. Any other result shows the
            // already-erased message instead.
            if (event_args.is_string)
            {
                // Switches to the first tab before searching the measurement list for the matching
                // row.
                Utils.GuiUtils.SetSelectedTab(tabControlMain, tabControlMain.TabPages[0]);

                // The loop compares ids as text and selects only the first match, then hands the
                // row index to the UI thread to load it. The tab change may have started a reload:
                // its "Loading ..." lines carry no Tag and match nothing.
                foreach (ListViewItem aux in Utils.GuiUtils.GetListViewItems(listViewMeasurement))
                {
                    if (aux.Tag != null && infoListViewMeasurement.getMeasId(aux).ToString() == event_args.result_string)
                    {
                        listViewMeasurement.Invoke(new MethodInvoker(() => { aux.Selected = true; }));
                        Utils.GuiUtils.CallMethodThatUpdatesControlUI(tabControlMain, this.listViewMeasurementSelectLine, aux.Index);
                        break;
                    }
                }
            }
            else 
            {
                MessageBox.Show(new Form { TopMost = true }, Properties.Resources.this_measurement_has_been_already_erased);
            }
        }
   
    }
}
