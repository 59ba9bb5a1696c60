/*
 * Plain listing entry for a template: id, guid, revision, names, type, an enabled flag and start
 * arguments kept as one string.
 */
namespace Telranor.eNet.Workflow.Service.Dtos
{
    public class TemplateInfo
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public int Revision { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public bool Enabled { get; set; }
        public string StartArguments { get; set; }
        public string DisplayName { get; set; }
    }
}
