/*
 * Maps a segment's function name, compared case-sensitively, to its ExpressionFunction. Unknown
 * names give null, which Expression drops, so a misspelled function is ignored. All five skip
 * names share SkipIfFunction, which receives the name itself.
 */
namespace Telranor.eNet.Workflow.CaseNaming
{
    public static class ExpressionFunctionParser
    {
        public static ExpressionFunction ParseFunction(string name, string parameters)
        {
            switch (name)
            {
                case "Substring":
                {
                    return new SubstringFunction(parameters);
                }
                case "Format":
                {
                    return new FormatFunction(parameters);
                }
                case "Default":
                {
                    return new DefaultFunction(parameters);
                }
                case "SkipIfEmpty":
                case "SkipIfAllEmpty":
                case "SkipIfAnyEmpty":
                case "SkipIfAllEqualToValue":
                case "SkipIfAllEqualToValues":
                {
                    return new SkipIfFunction(name, parameters);
                }
                default:
                {
                    return null;
                }
            }
        }
    }
}
