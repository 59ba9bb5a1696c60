/*
 * Keeps the channel array, data record and wave number currently shown and passes them to
 * subscribed views through two events. The constructor assigns the new instance to
 * ModelHelper.WaveDetailsModel. DisplayWaveDetails replaces all three values and raises the
 * display event. ChangeWaveDetails replaces only the channel array and wave number and raises the
 * change event.
 */
using DataTransfer;
using Domain;
using Presenter;

namespace Model
{
    /// <summary>
    /// Holds the wave being inspected and tells the wave details view to show it.
    /// </summary>
    public class WaveDetailsModel : IWaveDetailsModel
    {
        /// <summary>
        /// This class has no unsubscribe method, so a listener added here stays attached for the
        /// model's lifetime.
        /// </summary>
        private event ObjectDelegate displayWaveDetailsEvent;
        private event ObjectDelegate changeWaveDetailsEvent;

        public WaveDetailsModel()
        {
            ModelHelper.WaveDetailsModel = this;
        }

        public void SubscribeDisplayWaveDetails(ObjectDelegate listener)
        {
            displayWaveDetailsEvent += listener;
        }

        public void SubscribeChangeWaveDetails(ObjectDelegate listener)
        {
            changeWaveDetailsEvent += listener;
        }

        public IChannelArray CurrentChannelArray { get; private set; }
        public DtoDataRecord CurrentDtoDataRecord { get; private set; }
        public int CurrentWaveNumber { get; private set; }

        /// <summary>
        /// Sends the channel array and its record, in that order.
        /// </summary>
        public void DisplayWaveDetails(IChannelArray channelArray, DtoDataRecord ddr, int waveNumber)
        {
            CurrentChannelArray = channelArray;
            CurrentDtoDataRecord = ddr;
            CurrentWaveNumber = waveNumber;
            // With no listener attached, the current values are still updated.
            if (displayWaveDetailsEvent != null)
            {
                // The wave number is not in the payload, so listeners read CurrentWaveNumber.
                displayWaveDetailsEvent(new object[] { channelArray, ddr });
            }
        }

        public void ChangeWaveDetails(IChannelArray channelArray, int waveNumber)
        {
            // CurrentDtoDataRecord keeps the record from the last DisplayWaveDetails call.
            CurrentChannelArray = channelArray;
            CurrentWaveNumber = waveNumber;
            if (changeWaveDetailsEvent != null)
            {
                // Listeners receive the channel array on its own, not wrapped in an array.
                changeWaveDetailsEvent(channelArray);
            }
        }
    }
}
