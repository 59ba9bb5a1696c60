namespace VelnoTor.Forms
{
    public class GetFormTemplateRequest
    {
        public string Guid { get; set; }
        public int? Revision { get; set; }
    }

    /// <summary>
    /// Xml is the template file's whole text.
    /// </summary>
    public class GetFormTemplateResponse
    {
        public string Name { get; set; }
        public string Xml { get; set; }
    }
}
