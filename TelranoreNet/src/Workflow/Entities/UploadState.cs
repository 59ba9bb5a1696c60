namespace Telranor.eNet.Workflow.Database.Entities
{
    // Do not change these values as they are used as primary keys in the WFA and WFS databases.
    public enum UploadState
    {
        /// <summary>
        /// Numbers run from 0 to 14 without gaps, so a new state takes the next free number, 15.
        /// </summary>
        WaitingForCaseStatusOpenEvent = 0,
        AddCaseToDatabase = 1,
        ErrorAddingCaseToDatabase = 2,
        UploadCase = 3,
        ErrorUploadingCase = 4,
        WaitingToRetryUploadingCase = 5,
        SaveServerValuesToDatabase = 6,
        ErrorSavingServerValuesToDatabase = 7,
        WaitingForEvents = 8,
        AddEventsToDatabase = 9,
        ErrorAddingEventsToDatabase = 10,
        WaitingToRetryUploadingEvents = 11,
        UploadEvents = 12,
        ErrorUploadingEventsDueToMissingCaseInDatabase = 13,
        RetryUploadingEvents = 14
    }
}
