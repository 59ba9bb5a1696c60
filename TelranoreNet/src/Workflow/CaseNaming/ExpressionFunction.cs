/*
 * Base for transforms chained after a field. Parse returns its input unchanged, and subclasses
 * fall back to it when they cannot apply.
 */
namespace Telranor.eNet.Workflow.CaseNaming
{
    public abstract class ExpressionFunction
    {
        public string Name { get; private set; }
        public string Parameters { get; private set; }

        public ExpressionFunction(string name, string parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public virtual string Parse(string fieldValue)
        {
            return fieldValue;
        }
    }
}
