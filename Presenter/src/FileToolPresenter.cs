/*
 * Drives a file tool with three folder-based workflows (search, validation and XSL transform) plus
 * a file viewer. The workflows share one pattern: a view handler prompts for a folder, records it
 * on the model, and asks the model to list its files. A start handler then resets progress,
 * disables the form and starts the model's run. Model events carry positional Object or string
 * arrays whose element order must match the casts in each handler; they add files, results and
 * errors, and re-enable the form on completion. Current folders, last-used locations and the
 * current file selection are kept on the model, not in this presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain;
using DataTransfer;
using System.IO;

namespace Presenter
{
    public class FileToolPresenter
    {
        private IFileToolModel model;
        private IFileToolView view;

        public FileToolPresenter(IFileToolModel model, IFileToolView view)
        {
            this.model = model;
            this.view = view;

            view.SubscribeSearchFiles(new EventDelegate(ViewSearchFilesHandler));
            view.SubscribeStartSearch(new ObjectDelegate(ViewStartSearchHandler));
            view.SubscribeSelectSearchFolder(new ObjectDelegate(ViewSelectSearchFolderHandler));
            view.SubscribeSelectSearchRecord(new ObjectDelegate(ViewSelectSearchRecordHandler));

            view.SubscribeValidateFiles(new EventDelegate(ViewValidateFilesHandler));
            view.SubscribeStartValidation(new EventDelegate(ViewStartValidationHandler));
            view.SubscribeSelectValidationFolder(new ObjectDelegate(ViewSelectValidationFolderHandler));
            view.SubscribeSelectValidationRecord(new ObjectDelegate(ViewSelectValidationRecordHandler));

            view.SubscribeTransformFiles(new EventDelegate(ViewTransformFilesHandler));
            view.SubscribeTransformChange(new EventDelegate(ViewTransformChangeHandler));
            view.SubscribeStartTransform(new EventDelegate(ViewStartTransformHandler));
            view.SubscribeSelectTransformFolder(new ObjectDelegate(ViewSelectTransformFolderHandler));
            view.SubscribeSelectTransformRecord(new ObjectDelegate(ViewSelectTransformRecordHandler));
            view.SubscribeBrowseXslFile(new EventDelegate(ViewBrowseXslFileHandler));
            view.SubscribeBrowseXslOutputFolder(new EventDelegate(ViewBrowseXslOutputFolderHandler));
            view.SubscribeBrowseXslOneFile(new EventDelegate(ViewBrowseXslOneFileHandler));
            view.SubscribeBrowseXslHeaderFile(new EventDelegate(ViewBrowseXslHeaderFileHandler));
            view.SubscribeBrowseXslFooterFile(new EventDelegate(ViewBrowseXslFooterFileHandler));

            view.SubscribeSelectFile(new ObjectDelegate(ViewSelectFileHandler));
            view.SubscribeOpenFile(new EventDelegate(ViewOpenFileHandler));

            model.SubscribeDisplaySearchFile(new ObjectDelegate(ModelDisplaySearchFileHandler));
            model.SubscribeFileSearched(new ObjectDelegate(ModelFileSearchedHandler));
            model.SubscribeSearchResult(new ObjectDelegate(ModelSearchResultHandler));
            model.SubscribeSearchComplete(new EventDelegate(ModelSearchCompleteHandler));

            model.SubscribeDisplayValidationFile(new ObjectDelegate(ModelDisplayValidationFileHandler));
            model.SubscribeFileValidated(new ObjectDelegate(ModelFileValidatedHandler));
            model.SubscribeValidationError(new ObjectDelegate(ModelValidationErrorHandler));
            model.SubscribeValidationComplete(new EventDelegate(ModelValidationCompleteHandler));

            model.SubscribeDisplayTransformFile(new ObjectDelegate(ModelDisplayTransformFileHandler));
            model.SubscribeStartTransform(new ObjectDelegate(ModelStartTransformHandler));
            model.SubscribeFileTransformed(new ObjectDelegate(ModelFileTransformedHandler));
            model.SubscribeTransformError(new ObjectDelegate(ModelTransformErrorHandler));
            model.SubscribeMessageResult(new ObjectDelegate(ModelTransformMessageHandler));
            model.SubscribeTransformComplete(new EventDelegate(ModelTransformCompleteHandler));

        }


        // ---- View Event Handlers ----

        // show the search panel
        void ViewSearchFilesHandler()
        {
            // get the folder from the user
            string folderName = view.GetFileFolder("Select the folder containing the TDP files to search", model.LastTdrFolderName);
            // A null result is treated as no folder chosen, and nothing changes.
            if (folderName != null)
            {
                // All three folder prompts start from LastTdrFolderName, so a folder picked here
                // becomes the starting point for later search, validation and transform prompts.
                model.LastTdrFolderName = folderName;
                view.AddSearchFolder(folderName);
                view.SelectSearchFolder(folderName);
                model.DisplaySearchList(folderName);
            }
        }

       

        void ViewStartSearchHandler(Object obj)
        {
            // The view sends a two-element array: a RecordType at index 0 and a search string at
            // index 1. An element of another type arrives as null because of the as-casts.
            Object[] param = obj as Object[];
            
            // set the status
            view.MainStatus = "Searching files...";

            // reset the progress bar, folder status, and form
            view.ResetSearchProgress(model.CurrentSearchFolder);
            // Both resets target model.CurrentSearchFolder, which ViewSelectSearchFolderHandler
            // sets, so a folder must be selected before a search starts.
            view.ResetSearchFolder(model.CurrentSearchFolder);

            // disable the form while the search is in progress
            view.FormEnabled(false);

            // start the search
            model.StartSearch(param[0] as RecordType, param[1] as string);
        }

        void ViewSelectSearchFolderHandler(Object obj)
        {
            // The selected folder becomes the target of the next search start, and its progress
            // bar is cleared.
            model.CurrentSearchFolder = obj as string;
            view.ResetSearchProgress(model.CurrentSearchFolder);
            view.ShowSearchPanel();
        }

        // a record row has been selected
        void ViewSelectSearchRecordHandler(Object obj)
        {
            DtoDataRecord dr = obj as DtoDataRecord;
            // An annotation record is displayed only when its annotation event has a record event
            // type; otherwise nothing is shown. Every other record type is always displayed.
            if (dr is AnnotationEventDto)
            {
                AnnotationEventDto dr1 = (dr as AnnotationEventDto);
                if (dr1.AnnotationEvent.RecordEventType != null)
                    dataDisplay(dr1.DisplayAttributes, dr1.LinkedAttributes);
            }
            else
                dataDisplay(dr.DisplayAttributes, dr.LinkedAttributes);
        }

        // validate display record selected
        void ViewSelectValidationRecordHandler(Object obj)
        {
            // Details are cleared first so lines from a previously selected record do not stay.
            // Each exception message is followed by a blank line as a separator.
            view.ClearDetails();
            view.ShowDetailsPanel();
            DtoDataRecord dr = obj as DtoDataRecord;
            foreach (var vex in dr.MediaRecord.Exceptions)
            {
                view.AddDetailsLine(vex.Message);
                view.AddDetailsLine("");
            }
        }

        // transform display record selected
        void ViewSelectTransformRecordHandler(Object obj)
        {
            // Lists the record's media-record exception messages exactly as the validation handler
            // does.
            view.ClearDetails();
            view.ShowDetailsPanel();
            DtoDataRecord dr = obj as DtoDataRecord;
            foreach (var vex in dr.MediaRecord.Exceptions)
            {
                view.AddDetailsLine(vex.Message);
                view.AddDetailsLine("");
            }
        }

        // search result
        void ModelSearchResultHandler(Object obj)
        {
            // Expects string, string, DtoDataRecord in that order. Unlike the as-casts in the view
            // handlers, these direct casts throw if the model sends a differently shaped array.
            Object[] param = (Object[])obj;
            view.AddSearchResult((string)param[0], (string)param[1], (DtoDataRecord)param[2]);
        }

        // show the current file being displayed
        void ModelDisplaySearchFileHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            view.AddSearchFile((string)param[0], (string)param[1], (string)param[1]);
        }

        // show the file status after searching
        void ModelFileSearchedHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            // Element 3 is unboxed to bool, so it must be a boxed bool and not null.
            view.UpdateSearchFile((string)param[0], (string)param[1], (string)param[2], (bool)param[3]);
        }

        // show the search complete status
        void ModelSearchCompleteHandler()
        {
            // Re-enables the form that ViewStartSearchHandler disabled and returns the status to
            // the "---" idle text that every completion handler uses.
            view.FormEnabled(true);
            view.MainStatus = "---";
            view.CompleteSearch();
        }

        // Validate Panel
        void ViewValidateFilesHandler()
        {
            // The panel is shown before the prompt, so it stays visible even if no folder is
            // chosen.
            view.ShowValidatePanel();
            string folderName = view.GetFileFolder("Select the folder containing the TDP files to validate", model.LastTdrFolderName);
            if (folderName != null)
            {
                model.LastTdrFolderName = folderName;
                view.AddValidationFolder(folderName);
                view.SelectValidationFolder(folderName);
                model.DisplayValidationList(folderName);
                // Status and wait cursor are reset only when a folder was actually chosen.
                view.MainStatus = "---";
                view.WaitCursor = false;
            }
        }

        void ViewStartValidationHandler()
        {

            
            // set the status
            view.MainStatus = "Validating files...";

            // reset the progress bar, folder status, and form
            view.ResetValidationProgress(model.CurrentValidationFolder);
            // Details are cleared so errors from an earlier run disappear. Validation runs on
            // model.CurrentValidationFolder, which ViewSelectValidationFolderHandler sets.
            view.ResetValidationFolder(model.CurrentValidationFolder);
            view.ClearDetails();

            // disable the form while the validation is in progress
            view.FormEnabled(false);

            // start the validation
            model.ValidateFolder(model.CurrentValidationFolder);
        }

        void ViewSelectValidationFolderHandler(Object obj)
        {
            // The selected folder becomes the target of the next validation, and its progress is
            // cleared.
            model.CurrentValidationFolder = obj as string;
            view.ResetValidationProgress(model.CurrentValidationFolder);
            view.ShowValidatePanel();
        }

        

        void ModelDisplayValidationFileHandler(Object obj)
        {
            // This event expects a string array with two elements, not an Object array.
            string[] param = (string[])obj;
            view.AddValidationFile(param[0], param[1]);
        }

        // show the file status after validating
        void ModelFileValidatedHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            view.UpdateValidationFile((string)param[0], (string)param[1], (string)param[2], (bool)param[3]);
        }


        void ModelValidationErrorHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            view.AddValidationError((string)param[0], (string)param[1], (DtoDataRecord)param[2]);
        }

        // show the validation complete status
        void ModelValidationCompleteHandler()
        {
            view.FormEnabled(true);
            view.MainStatus = "---";
            view.CompleteValidation();
        }

        // open files to be transformed
        void ViewTransformFilesHandler()
        {
            // Unlike search and validation, this handler sets CurrentTransformFolder itself, then
            // resets folder status and progress, passing true to the progress reset.
            view.ShowXslTransformPanel();
            string folderName = view.GetFileFolder("Select the folder containing the TDP files to transform", model.LastTdrFolderName);
            if (folderName != null)
            {
                model.LastTdrFolderName = folderName;
                model.CurrentTransformFolder = folderName;
                view.AddTransformFolder(folderName);
                view.SelectTransformFolder(folderName);
                model.DisplayTransformList(folderName);
                view.MainStatus = "---";
                view.WaitCursor = false;

                view.ResetTransformFolder(model.CurrentTransformFolder);
                view.ResetTransformProgress(model.CurrentTransformFolder, true);


            }
        }

        // Something's changed
        void ViewTransformChangeHandler()
        {
            // Any change to the transform options resets the folder status and progress, passing
            // false, so results shown from an earlier run are cleared.
            view.ResetTransformFolder(model.CurrentTransformFolder);
            view.ResetTransformProgress(model.CurrentTransformFolder, false);
        }

        // Browse xsl file
        void ViewBrowseXslFileHandler()
        {
            // The chosen file path is stored as LastXslFolder and becomes the starting location
            // for the XSL, header and footer prompts.
            string filename = view.GetOpenFileSelection("Select XSL Transform File", model.LastXslFolder, view.XslFileFilter);
            if (filename != null)
            {
                model.LastXslFolder = filename;
                view.XslTransformFile = filename;
                view.ResetTransformFolder(model.CurrentTransformFolder);
                view.ResetTransformProgress(model.CurrentTransformFolder, false);
            }
        }

        void ViewBrowseXslOutputFolderHandler()
        {
            string folderName = view.GetFileFolder("Select the folder for the XSL output files", model.LastXslOutputFolder);
            if (folderName != null)
            {
                model.LastXslOutputFolder = folderName;
                view.XslOutputFolder = folderName;
                view.ResetTransformFolder(model.CurrentTransformFolder);
                view.ResetTransformProgress(model.CurrentTransformFolder, false);
            }
        }

        void ViewBrowseXslOneFileHandler()
        {
            // Default save name when no output file is set: the transform file's name without its
            // extension plus ".xml". For example, "C:\x\report.xsl" gives "report.xml".
            string file = (string.IsNullOrEmpty(view.XslOneFileOutput)) ?
                Path.GetFileNameWithoutExtension(view.XslTransformFile) + ".xml" : view.XslOneFileOutput;

            file = view.GetSaveFileSelection("Save XSL Transform Output File", model.LastXslOutputFolder, view.TransformFileFilter, file);
            if (file != null)
            {
                // The chosen output file path becomes the starting location for the next
                // output-folder or output-file prompt.
                model.LastXslOutputFolder = file;
                view.XslOneFileOutput = file;
                view.ResetTransformFolder(model.CurrentTransformFolder);
                view.ResetTransformProgress(model.CurrentTransformFolder, false);
            }
        }

        // browse header file
        void ViewBrowseXslHeaderFileHandler()
        {
            // Header and footer prompts share LastXslFolder with the XSL file prompt.
            string headerFile = view.GetOpenFileSelection("Select HeaderFile", model.LastXslFolder, view.TransformFileFilter);
            if (headerFile != null)
            {
                model.LastXslFolder = headerFile;
                view.XslHeaderFile = headerFile;
                view.ResetTransformFolder(model.CurrentTransformFolder);
                view.ResetTransformProgress(model.CurrentTransformFolder, false);
            }
        }

        // browse footer file
        void ViewBrowseXslFooterFileHandler()
        {
            string footerFile = view.GetOpenFileSelection("Select Footer File", model.LastXslFolder, view.TransformFileFilter);
            if (footerFile != null)
            {
                model.LastXslFolder = footerFile;
                view.XslFooterFile = footerFile;
                view.ResetTransformFolder(model.CurrentTransformFolder);
                view.ResetTransformProgress(model.CurrentTransformFolder, false);
            }
        }

        // Start the xsl transform
        void ViewStartTransformHandler()
        {
            // set the status
            view.MainStatus = "Applying XSL Transform...";

            // reset the progress bar, folder status, and form
            view.ResetTransformProgress(model.CurrentTransformFolder, true);
            view.ResetTransformFolder(model.CurrentTransformFolder);
            // When the one-file option is on, the model gets a single output file plus the header
            // and footer files. Otherwise it gets an output folder and an extension. Both calls
            // pass the transform file and the maintenance, system and trace log options.
            view.ClearDetails();

            // disable the form while the transform is in progress
            view.FormEnabled(false);

            // start the transform
            if (view.XslOneFile)
                model.StartXslTransform(model.CurrentTransformFolder, view.XslOneFileOutput, view.XslHeaderFile, view.XslFooterFile,
                view.XslTransformFile, view.XslMaintenanceLog, view.XslSystemLog, view.XslTraceLog);
            else
                model.StartXslTransform(model.CurrentTransformFolder, view.XslOutputFolder, view.XslOutputExtension,
                    view.XslTransformFile, view.XslMaintenanceLog, view.XslSystemLog, view.XslTraceLog);
        }

        // transform message
        void ModelTransformMessageHandler(Object message)
        {
        }

        /// <summary>
        /// Like validation, this event expects a two-element string array.
        /// </summary>
        void ModelDisplayTransformFileHandler(Object obj)
        {
            string[] param = (string[])obj;
            view.AddTransformFile(param[0], param[1]);
        }

        /// <summary>
        /// Selecting a folder shows the transform panel and resets its progress with true. The
        /// folder status is not reset here.
        /// </summary>
        void ViewSelectTransformFolderHandler(Object obj)
        {
            model.CurrentTransformFolder = obj as string;
            view.ShowXslTransformPanel();
            view.ResetTransformProgress(model.CurrentTransformFolder, true);
        }

        /// <summary>
        /// Both the start and the finished events advance the progress bar, so a file that raises
        /// both moves it twice.
        /// </summary>
        void ModelStartTransformHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            view.UpdateTransformFile((string)param[0], (string)param[1], (string)param[2], (bool)param[3]);
            view.AdvanceTransformProgress();
        }

        void ModelFileTransformedHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            view.UpdateTransformFile((string)param[0], (string)param[1], (string)param[2], (bool)param[3]);
            view.AdvanceTransformProgress();
        }


        void ModelTransformErrorHandler(Object obj)
        {
            Object[] param = (Object[])obj;
            // Expects string, string, DtoDataRecord in that order.
            view.AddTransformError((string)param[0], (string)param[1], (DtoDataRecord)param[2]);
        }

        // show the transform complete status
        void ModelTransformCompleteHandler()
        {
            // Restores the form and idle status after the transform run.
            view.FormEnabled(true);
            view.MainStatus = "---";
            view.CompleteTransform();
        }

        // if a file entry is double clicked open the file
        void ViewSelectFileHandler(Object obj)
        {
            // The path is stored on the model. With auto-open on, the file opens immediately;
            // otherwise it waits for the view's open event.
            view.ClearDetails();
            view.ShowFileOpenPanel();
            model.CurrentFileSelection = obj as string;
            if(view.AutoOpenFiles)
                ViewOpenFileHandler();
        }

        // open the selected file
        void ViewOpenFileHandler()
        {
            // Opens model.CurrentFileSelection, so a file must already be selected. The viewer is
            // labelled with the same path before the file tool is shown.
            model.OpenTdpFile(model.CurrentFileSelection);
            view.CurrentViewerFile = model.CurrentFileSelection;
            view.ShowFileTool();
        }

        // Display the attributes
        private void dataDisplay(List<DisplayAttribute> displayAttributes, List<DisplayAttribute> linkedAttributes)
        {
            // Writes every display attribute and then any linked attributes to the view. A null
            // linked list is allowed; the display list must not be null.
            foreach (var attribute in displayAttributes)
            {
                view.DataDisplay(attribute.Section, attribute.Position, attribute.DislplayLabel, attribute.DislplayValue);
            }
            if (linkedAttributes != null)
            {
                foreach (var attribute in linkedAttributes)
                {
                    view.DataDisplay(attribute.Section, attribute.Position, attribute.DislplayLabel, attribute.DislplayValue);
                }
            }
            // Removes each section the view lists that has no attribute from either list. For
            // example, with sections "A" and "B", display attributes only in "A" and no linked
            // list, "B" counts 0 and is removed.
            List<string> sections = view.GetSectionList();
            foreach (string section in sections)
            {
                var displaylist = displayAttributes
                    .Where(attr => attr.Section == section);
                IEnumerable<DisplayAttribute> linkedDisplayList = (linkedAttributes == null)
                    ? null
                    : linkedAttributes.Where(attr => attr.Section == section);
                int displayCount = (linkedDisplayList == null)
                    ? displaylist.Count()
                    : displaylist.Count() + linkedDisplayList.Count();
                if (displayCount == 0)
                {
                    view.RemoveSection(section);
                }
            }
            view.ShowDataDisplayPanel();
        }

    }
}
