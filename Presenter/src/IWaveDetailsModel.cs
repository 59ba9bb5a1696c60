/*
 * Declares a model that holds the channel array, data record and wave number currently in wave
 * details and notifies subscribers on display and on change.
 */
using DataTransfer;
using Domain;

namespace Presenter
{
    public interface IWaveDetailsModel
    {
        void SubscribeDisplayWaveDetails(ObjectDelegate lisener);
        void SubscribeChangeWaveDetails(ObjectDelegate lisener);

        IChannelArray CurrentChannelArray { get; }
        DtoDataRecord CurrentDtoDataRecord { get; }
        int CurrentWaveNumber { get; }

        /// <summary>
        /// ChangeWaveDetails omits the DtoDataRecord argument that DisplayWaveDetails takes.
        /// </summary>
        void DisplayWaveDetails(IChannelArray channelArray, DtoDataRecord ddr, int waveNumber);
        void ChangeWaveDetails(IChannelArray channelArray, int waveNumber);
    }
}
