using DataTransfer;
using Domain;

namespace Presenter
{
	public partial class MainMenuPresenter
	{
		/// <summary>
		/// A menu is opening: the commands that need a particular selected record are enabled only
		/// for such a record. Binary save and the 12-lead print take a 12-lead record; the graph
		/// export and the waveform display take a record that holds a waveform, or links to one.
		/// </summary>
		private void ViewMenuClickHandler()
		{
			DtoDataRecord dto = model.SelectedDataRecord;
			bool is12Lead = dto is Ecg12LeadDto || (dto is Ecg12LeadDisclosureDto && dto.LinkDataRecord != null);
			bool hasWave = dto != null && (dto.DataRecord is IWaveData || (dto.LinkDataRecord != null && dto.LinkDataRecord.DataRecord is IWaveData));

			view.Print12LeadEcgEnabled = is12Lead;
			view.SaveAsBinaryEnabled = is12Lead;
			view.ExportGraphToCsvEnabled = hasWave;
			view.DisplayWaveformDataEnabled = hasWave;
		}
	}
}
