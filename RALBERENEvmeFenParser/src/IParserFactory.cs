using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for the parser factory
    /// </summary>
    [Guid("3F31FCB0-1296-4c4e-9463-2496637B0CAF")]
    public interface IParserFactory
    {
        /// <summary>
        /// Builds/creates the parser for the given record type
        /// </summary>
        /// <param name="imagePath">Path to the record to parse</param>
        /// <returns>The parser for the record type</returns>
        IDefibParser CreateParser(string imagePath);
        /// <summary>
        /// Build/create the parser for the given record type
        /// </summary>
        /// <param name="imagePath">Path to the record to parse</param>
        /// <param name="dataStart">Offset to the start of the record data</param>
        /// <returns>The parser for the record type</returns>
        IDefibParser CreateParser(string imagePath, int dataStart);
    }
}
