/*
 * Lists error codes with explicit values: Unspecified is -1, and the named errors run from 57 to
 * 64 in steps of one.
 */
namespace Telranor.eNet.Workflow.Service.Dtos
{
    public enum GdErrorCode
    {
        Unspecified = -1,
        JsonParsingError = 57,
        DtoToEntityMappingError = 58,
        ErrorSavingCase = 59,
        NoMatchingCaseTemplate = 60,
        ErrorSavingCaseEvent = 61,
        ErrorLoadingCaseTemplate = 62,
        ErrorLoadingCase = 63,
        ErrorLoadingCaseEvents = 64
    }
}
