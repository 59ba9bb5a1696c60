using RALBEREN.EvmeFen.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// SDK class representing an annotation
    /// </summary>
    public class Annotations : IAnnotations
    {
        /// <summary>
        /// Default path where temporary files are created.
        /// </summary>
        private string m_strTempFolder;

        /// <summary>
        /// Stores zol file path for lazy loading
        /// </summary>
        private string m_strZolFilePath;

        /// <summary>
        /// Collection of annotations.
        /// </summary>
        private readonly List<IAnnotation> m_colItems = new List<IAnnotation>();

        /// <summary>
        /// Initializes a new instance of the Annotations class.
        /// </summary>
        public Annotations()
        {
            m_strTempFolder = Path.GetTempPath();
        }

        /// <summary>
        /// Initializes a new instance of the Annotations class.
        /// </summary>
        /// <param name="zolFilePath">Path to the zol file containing the annotations.</param>
        public Annotations(string zolFilePath)
        {
            m_strZolFilePath = zolFilePath;
            m_strTempFolder = Path.GetTempPath();
        }

        /// <summary>
        /// Stores the state of the zol file for lazy loading
        /// </summary>
        private bool m_fIsLoaded = false;

        /// <summary>
        /// Loads the data from the zol file if the file path is not null
        /// </summary>
        private void LoadFromZolFileIfNeeded()
        {
            // Loading runs at most once per instance and only when a path was given; an instance
            // built without a path starts and stays empty until Load or FromXml is called.
            if (!m_fIsLoaded && !string.IsNullOrEmpty(m_strZolFilePath))
            {
                Load(m_strZolFilePath);
            }
        }

        /// <summary>
        /// Gets or sets the array of Annotations in the event recording.
        /// </summary>
        public IAnnotation[] Items
        {
            get
            {
                // lazy load of the data if needed
                LoadFromZolFileIfNeeded();
                // Returns a copy, so changing the array does not change the collection; assign
                // Items to replace it.
                return m_colItems.ToArray();
            }

            set
            {
                // prevents accidental override
                LoadFromZolFileIfNeeded();
                // Loading first means a later lazy load cannot replace the assigned items with the
                // file contents. A null value throws from AddRange after the list has already been
                // cleared.
                m_colItems.Clear();
                m_colItems.AddRange(value);
            }
        }

        /// <summary>
        /// Loads the internal data of an Annotations object from the .zol file.
        /// </summary>
        /// <param name="zolFilePath">Path to the zol file containing the annotations.</param>
        public void Load(string zolFilePath)
        {
            // The flag is set before validation and parsing, so a missing or unreadable file is
            // not retried by the lazy getter; later reads then see an empty collection.
            m_fIsLoaded = true;
            VerifyPath.File(zolFilePath, Name.Resources.m_NoZoleFile);

            var zolParser = new ZolParser(zolFilePath, m_strTempFolder);
            XElement doc = XElement.Parse(zolParser.Info);
            FromXml(doc);
        }

        /// <summary>
        /// Saves the internal data of an Annotations object to the .zol file.
        /// </summary>
        /// <param name="zolFilePath">Path to the zol file containing the annotations.</param>
        public void Save(string zolFilePath)
        {
            VerifyPath.File(zolFilePath, Name.Resources.m_NoZoleFile);
            LoadFromZolFileIfNeeded();

            var zolParser = new ZolParser(zolFilePath, m_strTempFolder);
            XElement doc = XElement.Parse(zolParser.Info);
            // The annotations section is rewritten inside the existing info document, so other
            // content read from the file stays as it was.
            ToXml(doc);

            // Assigning Info is the step that writes the updated document back to the file.
            zolParser.Info = doc.ToString();
        }

        /// <summary>
        /// Gets or sets a folder for intermediate files processed during loading annotations.
        /// </summary>
        public string TempFolder
        {
            get { return m_strTempFolder; }
            set
            {
                if (value == null)
                {
                    // Null is rejected because the folder is handed to ZolParser for intermediate
                    // files on every Load and Save.
                    throw new ArgumentNullException();
                }

                m_strTempFolder = value;
            }
        }

        /// <summary>
        /// Writes the annotations into the given XML element.
        /// </summary>
        public virtual void ToXml(XElement doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(Name.SDK.m_EvmeFenTag);
            }

            XElement xmlElementEvmeFen = doc.Element(Name.SDK.m_EvmeFenTag);
            if (xmlElementEvmeFen == null)
            {
                xmlElementEvmeFen = new XElement(Name.SDK.m_EvmeFenTag);
                doc.Add(xmlElementEvmeFen);
            }

            XElement xmlElementAnnotations = xmlElementEvmeFen.Element(Name.SDK.m_AnnotationsSectionTag);
            if (xmlElementAnnotations == null)
            {
                xmlElementAnnotations = new XElement(Name.SDK.m_AnnotationsSectionTag);
                xmlElementEvmeFen.Add(xmlElementAnnotations);
            }
            else
            {
                // Clearing the old section stops repeated saves from duplicating annotations; the
                // evmefen and annotations elements are created only when absent.
                xmlElementAnnotations.RemoveAll();
            }

            // Only items of the concrete Annotation type are written; other IAnnotation
            // implementations in the collection are skipped without error.
            foreach (Annotation annotation in m_colItems.OfType<Annotation>())
            {
                annotation.ToXml(xmlElementAnnotations);
            }
        }

        /// <summary>
        /// Reads the annotations from the given XML element.
        /// </summary>
        public void FromXml(XElement doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(Name.SDK.m_EvmeFenTag);
            }

            // The collection is cleared before the structure is checked, so a document with no
            // evmefen or annotations section yields an empty collection.
            m_colItems.Clear();

            XElement evmeFenElement = doc.Element(Name.SDK.m_EvmeFenTag);
            if (evmeFenElement == null)
            {
                return;
            }

            XElement eventsElement = evmeFenElement.Element(Name.SDK.m_AnnotationsSectionTag);
            if (eventsElement == null)
            {
                return;
            }

            // Every child of the annotations section becomes an annotation, whatever its element
            // name.
            foreach (XElement eventElement in eventsElement.Elements())
            {
                var annotation = new Annotation();
                annotation.FromXml(eventElement);
                m_colItems.Add(annotation);
            }
        }
    }
}
