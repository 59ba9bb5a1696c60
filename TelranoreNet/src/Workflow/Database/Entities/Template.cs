/*
 * Template entities. A Template row carries identity, revision, type and schema metadata and
 * refers by ContentId to a separate TemplateContent row holding its JSON. New templates default to
 * enabled with an empty CreatedBy.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    public class TemplateContent
    {
        public int Id { get; set; }
        public string Json { get; set; }
    }

    public class Template
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public int Revision { get; set; }
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
        public string Type { get; set; }
        public int ContentId { get; set; }
        public int OrganizationId { get; set; }
        public int SchemaVersion { get; set; }
        public DateTime? CreatedTime { get; set; }
        public string CreatedBy { get; set; } = "";


        /// <summary>
        /// Navigation to the JSON row, resolved through the ContentId foreign key.
        /// </summary>
        [ForeignKey("ContentId")]
        public TemplateContent Content { get; set; }
    }
}
