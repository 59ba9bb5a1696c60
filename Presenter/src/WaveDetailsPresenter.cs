using System;
using System.Linq;
using Domain;
using DataTransfer;

namespace Presenter
{
    /// <summary>
    /// Shows waveform detail from the model and highlights in the hex view the raw bytes behind a
    /// selected sample.
    /// </summary>
    public class WaveDetailsPresenter
    {
        private IWaveDetailsModel model;
        private IWaveDetailsView view;
        public WaveDetailsPresenter(IWaveDetailsModel model, IWaveDetailsView view)
        {
            this.model = model;
            this.view = view;

            // view events
            view.SubscribDataSelectEvent(new ObjectDelegate(ViewDataSelectEventHandler));

            // model events
            model.SubscribeDisplayWaveDetails(new ObjectDelegate(ModelDisplayWaveDetailsHandler));
            model.SubscribeChangeWaveDetails(new ObjectDelegate(ModelChangeWaveDetailsHandler));
        }


        // ---- View Event Handlers ----
        // element of waveform data has been selected for display
        // waveDto contains binary, so the selected sample can be highlighted in the hex viewer
        // wave contains existing data samples, so sample can be highlighted if existing or
        // sample can be deduced by existing samples
        private void ViewDataSelectEventHandler(Object obj)
        {
            // The view sends the sample index as a boxed int.
            int sampleIndex = (int)obj;
            int dataIndex = 0;
            int length = 0;

            // validate the sample data - if there are no waveform data records, then the selection is generated
            if (model.CurrentDtoDataRecord.WaveformRecordCount(model.CurrentWaveNumber) > 0)
            {
                // Each sample has a fixed byte stride from the wave's data start, e.g. start 100,
                // increment 4, sample 3 gives offset 112.
                dataIndex = model.CurrentDtoDataRecord.WaveformDataStart[model.CurrentWaveNumber] + (model.CurrentDtoDataRecord.WaveformByteIncrement[model.CurrentWaveNumber]) * sampleIndex;
                // Two bytes are highlighted for every stored sample.
                length = 2;
                view.Status = "";
                view.IsValid = true;
            }
            else
            {
                // Without data records, the bytes that hold the record count are highlighted
                // instead, and the view is marked as not valid.
                dataIndex = model.CurrentDtoDataRecord.WaveformRecordCountOffset(model.CurrentWaveNumber);
                length = model.CurrentDtoDataRecord.WaveformRecordCountBytes(model.CurrentWaveNumber);
                view.Status = "Waveform has no data records; data points are generated";
                view.IsValid = false;
            }

            // select the binary raw data
            view.SelectRawData(dataIndex, length);
        }

        // ---- Model Event Handlers ----
        // step 1, 2, 3, and b of wave details display
        // selected dto waveform has been retrieved from current dto data record
        // IChannelArray has been set from current dto data record waveform data
        // display main channel view of current waveform based on IChannelArray
        private void ModelDisplayWaveDetailsHandler(Object obj)
        {
            Object[] data = obj as Object[];
            // The payload holds the channel array first and the source record second.
            IChannelArray cArray = data[0] as IChannelArray;
            DtoDataRecord dtoData = data[1] as DtoDataRecord;

            // display the wave form and channel data
            view.ShowWaveDetails();
            // The record's file offset goes with its bytes to the hex viewer.
            view.DisplayRawData(dtoData.Binary, dtoData.FileOffset);
            view.DisplayTdr(cArray);
        }

        // user has changed a trace sample
        // display the main channel view of the entire trace
        private void ModelChangeWaveDetailsHandler(Object obj)
        {
            // Only the channel view is redrawn; the raw data shown before stays as it is.
            IChannelArray cArray = obj as IChannelArray;

            // display the wave form and channel data
            view.ShowWaveDetails();
            view.DisplayTdr(cArray);
        }



    }
}
