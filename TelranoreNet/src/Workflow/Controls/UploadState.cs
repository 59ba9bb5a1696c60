/*
 * Names the states of a case and event upload workflow, grouping each step with its error or retry
 * states.
 */
namespace Telranor.eNet.Workflow.Controls
{
    public enum UploadState
    {
        /// <summary>
        /// As the first member, this has value zero and is the default of any unset UploadState.
        /// </summary>
        WaitingForCaseStatusOpenEvent,

        AddCaseToDatabase,
        ErrorAddingCaseToDatabase,

        UploadCase,
        ErrorUploadingCase,
        WaitingToRetryUploadingCase,

        SaveServerValuesToDatabase,
        ErrorSavingServerValuesToDatabase,

        WaitingForEvents,

        AddEventsToDatabase,
        ErrorAddingEventsToDatabase,

        WaitingToRetryUploadingEvents,

        UploadEvents,
        ErrorUploadingEventsDueToMissingCaseInDatabase,

        RetryUploadingEvents

    }
}
