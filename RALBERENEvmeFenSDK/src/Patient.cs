// Written for this build: the patient of a case file was missing; it reads and writes its own
// section of the case information, as the case's other parts do.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// The patient of a case file, loaded from the file the first time it is read.
    /// </summary>
    public class Patient : IPatient
    {
        private const string XmlPatientTag = "Patient";

        /// <summary>
        /// Folder handed to every ZolParser this patient creates; it starts as the system temp path
        /// and changes only through TempFolder, which checks it with VerifyPath.Directory.
        /// </summary>
        private string _tempFolder;
        private string _zolFile;
        /// <summary>
        /// Load sets this as its first step, before any property is touched, so the property
        /// setters that FromXml calls find it true and EnsureLoad does not start a second Load.
        /// </summary>
        private bool _wasLoad;

        private string _identifier;
        private string _lastName;
        private string _firstName;
        private string _middle;
        private GenerationType _generation;
        private GenderType _gender;
        private RaceType _race;
        private string _dateOfBirth;
        private string _height;
        private HeightUnits _heightUnits;
        private string _weight;
        private WeightUnits _weightUnits;
        /// <summary>
        /// Starts as the adult group, so a new patient and a saved section without a
        /// PatientAgeGroup element end up with the same value.
        /// </summary>
        private Guid _patientAgeGroup = EnumUtils.Guid(SDK.PatientAgeGroup.Adult);

        public Patient()
        {
            _tempFolder = Path.GetTempPath();
        }

        public Patient(string zolFilePath) : this()
        {
            // Only the path is kept here; nothing is read until a property is first read or
            // written.
            _zolFile = zolFilePath;
        }

        private void EnsureLoad()
        {
            // As in the case's other parts: loaded once, on first use, when a file was given.
            if (!_wasLoad && !string.IsNullOrEmpty(_zolFile))
            {
                Load(_zolFile);
            }
        }

        public void Load(string zolFilePath)
        {
            // The flag is set even when the load below fails, so EnsureLoad never tries this file
            // again. A Load called on its own also stops a later EnsureLoad from loading the
            // constructor's file.
            _wasLoad = true;
            VerifyPath.File(zolFilePath, "zolFilePath");
            var zol = new ZolParser(zolFilePath, _tempFolder);
            // Fills the fields from the Patient element of the parsed Info text; when Info has no
            // such element, FromXml returns early and the fields keep their values.
            FromXml(XElement.Parse(zol.Info));
        }

        public void Save(string zolFilePath)
        {
            VerifyPath.File(zolFilePath, "zolFilePath");
            // Reads Info from zolFilePath, replaces only its Patient element and assigns the whole
            // text back to Info, so the file's other sections pass through as they were. ToXml
            // reads the properties, so a patient built with a path loads from that path first,
            // even when saving to another one.
            var zol = new ZolParser(zolFilePath, _tempFolder);
            var doc = XElement.Parse(zol.Info);
            ToXml(doc);
            zol.Info = doc.ToString();
        }

        /// <summary>
        /// Each getter and setter calls EnsureLoad first. A value set before the first read is
        /// therefore never overwritten by a later lazy load.
        /// </summary>
        public string Identifier { get { EnsureLoad(); return _identifier; } set { EnsureLoad(); _identifier = value; } }
        public string LastName { get { EnsureLoad(); return _lastName; } set { EnsureLoad(); _lastName = value; } }
        public string FirstName { get { EnsureLoad(); return _firstName; } set { EnsureLoad(); _firstName = value; } }
        public string Middle { get { EnsureLoad(); return _middle; } set { EnsureLoad(); _middle = value; } }
        public GenerationType Generation { get { EnsureLoad(); return _generation; } set { EnsureLoad(); _generation = value; } }

        /// <summary>
        /// First, middle and last name, then the generation, skipping the parts not given.
        /// </summary>
        public string Name
        {
            get
            {
                // Goes through the properties, so it also loads on first use. Example: "Ann", ""
                // and "Lee" with GenerationType.None give "Ann Lee", because empty and null parts
                // are dropped before joining.
                var parts = new[] { FirstName, Middle, LastName, Generation == GenerationType.None ? null : Generation.ToString() };
                return string.Join(" ", parts.Where(part => !string.IsNullOrEmpty(part)));
            }
        }

        public GenderType Gender { get { EnsureLoad(); return _gender; } set { EnsureLoad(); _gender = value; } }
        public RaceType Race { get { EnsureLoad(); return _race; } set { EnsureLoad(); _race = value; } }
        public string DateOfBirth { get { EnsureLoad(); return _dateOfBirth; } set { EnsureLoad(); _dateOfBirth = value; } }
        public string Height { get { EnsureLoad(); return _height; } set { EnsureLoad(); _height = value; } }
        public HeightUnits HeightUnits { get { EnsureLoad(); return _heightUnits; } set { EnsureLoad(); _heightUnits = value; } }
        public string Weight { get { EnsureLoad(); return _weight; } set { EnsureLoad(); _weight = value; } }
        public WeightUnits WeightUnits { get { EnsureLoad(); return _weightUnits; } set { EnsureLoad(); _weightUnits = value; } }
        public Guid PatientAgeGroup { get { EnsureLoad(); return _patientAgeGroup; } set { EnsureLoad(); _patientAgeGroup = value; } }

        public string TempFolder
        {
            // No EnsureLoad here: the folder must be usable before any load happens.
            get => _tempFolder;
            set => _tempFolder = VerifyPath.Directory(value);
        }

        /// <summary>
        /// Replaces the patient section of the case information. The identifier, the names and the
        /// date of birth stand under the node names that Anonymize clears.
        /// </summary>
        public virtual void ToXml(XElement doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Every existing Patient element is removed first, so saving twice still leaves one
            // section.
            doc.Elements(XmlPatientTag).Remove();
            var patient = new XElement(XmlPatientTag);
            // Null strings are written as empty elements, so every child element is always present
            // for FromXml.
            patient.AddChild(SDK.Name.EvmeFen.XmlNodePatientMedicalRecordNumber, Identifier ?? string.Empty);
            patient.AddChild(SDK.Name.EvmeFen.XmlNodePatientLastName, LastName ?? string.Empty);
            patient.AddChild(SDK.Name.EvmeFen.XmlNodePatientFirstName, FirstName ?? string.Empty);
            patient.AddChild(SDK.Name.EvmeFen.XmlNodePatientMiddleName, Middle ?? string.Empty);
            // Enums are stored as their integer values and FromXml casts them back, so renumbering
            // enum members changes the meaning of files already saved.
            patient.AddChild("Generation", (int)Generation);
            patient.AddChild("Gender", (int)Gender);
            patient.AddChild("Race", (int)Race);
            patient.AddChild(SDK.Name.EvmeFen.XmlNodePatientDOB, DateOfBirth ?? string.Empty);
            patient.AddChild("Height", Height ?? string.Empty);
            patient.AddChild("HeightUnits", (int)HeightUnits);
            patient.AddChild("Weight", Weight ?? string.Empty);
            patient.AddChild("WeightUnits", (int)WeightUnits);
            patient.AddChild("PatientAgeGroup", PatientAgeGroup);
            doc.Add(patient);
        }

        /// <summary>
        /// Reads the patient section; without one the patient stays as it is.
        /// </summary>
        public void FromXml(XElement doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Element returns only the first Patient element, and ToXml leaves just one.
            var patient = doc.Element(XmlPatientTag);
            if (patient == null)
            {
                return;
            }

            // Assigns through the properties; during Load the loaded flag is already set, so
            // EnsureLoad does nothing here.
            Identifier = patient.TextValue<string>(SDK.Name.EvmeFen.XmlNodePatientMedicalRecordNumber);
            LastName = patient.TextValue<string>(SDK.Name.EvmeFen.XmlNodePatientLastName);
            FirstName = patient.TextValue<string>(SDK.Name.EvmeFen.XmlNodePatientFirstName);
            Middle = patient.TextValue<string>(SDK.Name.EvmeFen.XmlNodePatientMiddleName);
            Generation = (GenerationType)patient.TextValue<int>("Generation");
            Gender = (GenderType)patient.TextValue<int>("Gender");
            Race = (RaceType)patient.TextValue<int>("Race");
            DateOfBirth = patient.TextValue<string>(SDK.Name.EvmeFen.XmlNodePatientDOB);
            Height = patient.TextValue<string>("Height");
            HeightUnits = (HeightUnits)patient.TextValue<int>("HeightUnits");
            Weight = patient.TextValue<string>("Weight");
            WeightUnits = (WeightUnits)patient.TextValue<int>("WeightUnits");
            // A patient section without an age group keeps the adult one.
            PatientAgeGroup = patient.Element("PatientAgeGroup") == null ? EnumUtils.Guid(SDK.PatientAgeGroup.Adult) : patient.TextValue<Guid>("PatientAgeGroup");
        }
    }
}
