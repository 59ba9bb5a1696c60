using System.Linq;

using DataTransfer;
using Domain;
using Presenter;

namespace Model
{
    /// <summary>
    /// Gathers the current case's waveforms, trends and audio for the playback view, on request
    /// and whenever the selected case changes.
    /// </summary>
    public class PlaybackModel : IPlaybackModel
    {
        private event ObjectDelegate showPlaybackEvent;
        private event ObjectDelegate changeCaseEvent;

        /// <summary>
        /// The formatted data model must be created first: its case selection changes are followed.
        /// </summary>
        public PlaybackModel()
        {
            ModelHelper.PlaybackModel = this;
            if (ModelHelper.FormattedDataModel != null)
            {
                ModelHelper.FormattedDataModel.SubscribeCaseSelectonChange(caseSelectionChangeHandler);
            }
        }

        public void SubscribeShowPlayback(ObjectDelegate listener)
        {
            showPlaybackEvent += listener;
        }

        public void SubscribeChangeCase(ObjectDelegate listener)
        {
            changeCaseEvent += listener;
        }

        public void ShowPlayback()
        {
            if (showPlaybackEvent != null)
            {
                showPlaybackEvent(getPlaybackData());
            }
        }

        private void caseSelectionChangeHandler(object caseListId)
        {
            if (changeCaseEvent != null)
            {
                changeCaseEvent(getPlaybackData());
            }
        }

        /// <summary>
        /// The case's unique id, its waveforms and trends by key, and its audio (null when the case
        /// has no audio file), in that order.
        /// </summary>
        private object[] getPlaybackData()
        {
            IFormattedDataModel data = ModelHelper.FormattedDataModel;
            ushort caseListId = data.CurrentCaseListId;
            CaseDto caseDto = data.GetCaseList().FirstOrDefault(c => c.CaseListId == caseListId);
            string caseUid = caseDto != null ? caseDto.UniqueCaseId : null;

            AudioPlayback audio = null;
            string audioFile = data.CurrentCaseAudioFile;
            if (audioFile != null)
            {
                audio = new AudioPlayback(data.CurrentCaseAudioStart, audioFile, data.CreateAudioFilePath(caseUid));
            }

            return new object[] { caseUid, data.GetContinuousWaves(), data.GetTrends(), audio };
        }
    }
}
