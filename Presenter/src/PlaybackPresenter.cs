/*
 * Shows cases in a playback view in response to two model events that carry the same four-element
 * Object array. The array holds a trend string, sorted dictionaries of continuous waveforms and
 * trend events keyed by uint, and an audio playback object. The show event fills the view only
 * when it is hidden, and always requests focus. The change event refreshes the view only when it
 * is already visible, so a case change never opens it.
 */
using System;
using System.Collections.Generic;
using Domain;
using DataTransfer;

namespace Presenter
{
    public class PlaybackPresenter
    {
        private IPlaybackModel model;
        private IPlaybackView view;
        public PlaybackPresenter(IPlaybackModel model, IPlaybackView view)
        {
            this.model = model;
            this.view = view;

            // model events
            model.SubscribeShowPlayback(new ObjectDelegate(modelShowPlaybackHandler));
            model.SubscribeChangeCase(new ObjectDelegate(modelChangeCaseHandler));
        }

        // ---- Model Event Handlers ----
        // show a case in playback view
        private void modelShowPlaybackHandler(Object obj)
        {
            // show the playback form if it's not up already
            if (!view.IsPlaybackVisible)
            {
                // Elements of an unexpected type become null through the as-casts and are passed
                // on to Display as null.
                Object[] data = obj as Object[];
                string trend = data[0] as string;
                SortedDictionary<uint, ContinuousWaveformDto> wvDico = data[1] as SortedDictionary<uint, ContinuousWaveformDto>;
                SortedDictionary<uint, TrendEventDto> trDico = data[2] as SortedDictionary<uint, TrendEventDto>;

                AudioPlayback audio = data[3] as AudioPlayback;
                view.Display(trend, audio, wvDico, trDico);
            }
            // Focus is requested even when the view was already visible; in that case the
            // displayed data is not reloaded.
            view.GetFocus();
        }

        private void modelChangeCaseHandler(Object obj)
        {
            // update the playback form if it's currently visible
            if (view.IsPlaybackVisible)
            {
                // Same four-element layout as the show event.
                Object[] data = obj as Object[];
                string trend = data[0] as string;
                SortedDictionary<uint, ContinuousWaveformDto> wvDico = data[1] as SortedDictionary<uint, ContinuousWaveformDto>;
                SortedDictionary<uint, TrendEventDto> trDico = data[2] as SortedDictionary<uint, TrendEventDto>;

                AudioPlayback audio = data[3] as AudioPlayback;
                view.Display(trend, audio, wvDico, trDico);
            }
        }
    }
}
