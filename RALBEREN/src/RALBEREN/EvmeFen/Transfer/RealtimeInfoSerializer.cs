/*
 * Saves and loads realtime info objects as XML files, and each call first requires at least an Aed
 * license. Both directions use an XmlSerializer built for the concrete RealtimeInfo class, so the
 * file layout follows that class's public read/write properties.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// This class provided the ability to serialize and deserialize IRealtimeInfo objects
    /// </summary>
    public class RealtimeInfoSerializer : IRealtimeInfoSerializer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RealtimeInfoSerializer"/> class.
        /// </summary>
        public RealtimeInfoSerializer()
        {
        }
        
        /// <summary>
        /// Serializes the real time information to the passed in path
        /// </summary>
        /// <param name="info">The realtime info object</param>
        /// <param name="filePath">The path to save the realtime info file, including the file name (e.g. cath path/cath filename.rtg)</param>
        public void Serialize(IRealtimeInfo info, string filePath)
        {
            // Validate the license string
            License.License license = new License.License();
            // The license is checked before argument and path validation, so an unlicensed caller
            // gets the license error even when the arguments are also bad.
            if ((license.ValidateLicense()) < LicenseType.Aed)
                throw new Exception(Resources.LicenseNotValid);

            if (info == null)
                throw new ArgumentNullException("info");

            //Check if the directory exists 
            VerifyPath.ParentDirectory(filePath, Resources.FilePath);

            // Built for RealtimeInfo, so info must be a RealtimeInfo or derived instance; any
            // other IRealtimeInfo implementation makes Serialize throw InvalidOperationException.
            XmlSerializer writer = new XmlSerializer(typeof(RealtimeInfo));

            // StreamWriter creates the file or overwrites an existing one, writing UTF-8.
            using (var sw = new StreamWriter(filePath))
            {
                writer.Serialize(sw, info);
                sw.Close();
            }
        }

        /// <summary>
        /// Deserializes the specified realtime (RTG) file
        /// </summary>
        /// <param name="filePath">The path to the realtime info file, including the file name (e.g. cath path/cath filename.rtg)</param>
        /// <returns>An IRealtimeInfo object</returns>
        public IRealtimeInfo Deserialize(string filePath)
        {
            // Validate the license string
            License.License license = new License.License();
            // Same license rule as Serialize, checked before the path.
            if ((license.ValidateLicense()) < LicenseType.Aed)
                throw new Exception(Resources.LicenseNotValid);

            //Check if the directory exists 
            VerifyPath.File(filePath, Resources.FilePath);

            RealtimeInfo result;
            XmlSerializer reader = new XmlSerializer(typeof(RealtimeInfo));

            using (var sr = new StreamReader(filePath))
            {
                // The serializer only produces RealtimeInfo, so the cast holds; malformed XML
                // throws InvalidOperationException instead.
                result = (RealtimeInfo)reader.Deserialize(sr);
                sr.Close();
            }
            return result;
        }
    }
}
