using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RALBEREN.EvmeFen.Utils;
using XmlReader = RALBEREN.EvmeFen.Parser.XmlReader;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// This is the base abstract class of the hierarchy of readers.
    /// Currently there are two specific leaf readers:  JsonReader and XMLReader
    /// </summary>
    abstract class Reader : IDisposable
    {
        public virtual int PercentComplete
        {
            get => percentageComplete;
        }

        private readonly int percentageComplete = 0;

        /// <summary>
        /// Add IDisposable objects to this queue to clean up in the base.Dispose()!
        /// </summary>
        protected Stack<IDisposable> ObjectsToDispose = new Stack<IDisposable>();

        public string SourceFilePath { get; protected set; }

        public TextReader Input { get; protected set; }

        /// <summary>
        /// Picks a concrete reader from the first character of the input. A string that starts with
        /// "&lt;" or "{path=" is parsed as data; any other string is treated as a file path. A
        /// stream is read as it is. Returns null when the first character is neither "&lt;" nor
        /// "{", or when none of the known roots is found.
        /// </summary>
        public static Reader Create(object input, bool skipFirstByte = false)
        {
            TextReader reader = null;
            Reader sniffer = null;
            reader = null;
            string sourcePath = string.Empty;
            bool sourceWasString = false;
            bool isAccuVentPatch = false;
            if (input is string s)
            {
                sourceWasString = true;

                if (s.StartsWith("<"))
                {
                    isAccuVentPatch = true;
                    reader = new StringReader(s);
                }
                else if (s.StartsWith("{path="))
                {
                    isAccuVentPatch = true;
                    reader = new StringReader(GetLastPathComponent(s));
                }
                else
                {
                    sourcePath = VerifyPath.File(s);
                    reader = new StreamReader(sourcePath, true);
                }

            }
            else if (input is Stream)
                reader = new StreamReader(input as Stream);

            if (reader == null)
                throw new ArgumentException("Input type must be either string or Stream;", "input");

            // Only file and stream input reaches this block, so the cast to StreamReader holds.
            // The HTML check reads up to 80 characters, so the base stream is rewound and a fresh
            // StreamReader is built. Reusing the old reader would keep the characters it has
            // already buffered.
            if (!isAccuVentPatch)
            {
                var sr = (StreamReader)reader;
                long iPosition = sr.BaseStream.Position;

                bool nTypeATextFile = IsTypeAText(reader);

                sr.BaseStream.Seek(iPosition, SeekOrigin.Begin);
                reader = new StreamReader(sr.BaseStream);
                // For HTML-wrapped JSON, the reader is advanced so that the next character is the
                // first "{" after "<html". The peek below then selects the JSON reader.
                if (nTypeATextFile)
                    ReadTextToJsonStart(reader);
            }

            int c = reader.Peek();

            switch (c)
            {
                case 0x3c: //<
                    sniffer = new XmlReader(reader, sourceWasString);
                    break;
                case 0x7b: //{
                    sniffer = new JsonReader(reader, sourceWasString, skipFirstByte);
                    break;
            }

            if (sniffer == null)
                return null;

            sniffer.SourceFilePath = sourcePath;
            // Order matters here. FindFirstOf consumes the input up to whatever root it finds, so
            // this list and that search decide which section is read.
            var roots = new List<string> { "logData", "configData", "EncoreSeries", "AccuVentParameters", "CapnoParameters", "Cases", "Hook", "Real" };
            sniffer.Root = sniffer.FindFirstOf(roots);
            return string.IsNullOrEmpty(sniffer.Root) ? null : sniffer;

        }

        // Is a type A Text file? i.e. does it start with <html?
        private static bool IsTypeAText(TextReader reader)
        {
            // check the first 80 chars to see if the text "<html" exists.
            char[] buf = new char[80];
            int read = reader.ReadBlock(buf, 0, buf.Length);
            var chars = string.Join(string.Empty, buf.Take(read));
            // If "<html" ends exactly at the 80th character, it does not count as found.
            bool htmlFound = chars.Contains("<html") && !chars.EndsWith("<html");
            return htmlFound;
        }

        // Is a type A Text file? i.e. does it start with <html?
        private static bool IsTypeAText(string data)
        {
            return data.Contains("<html");
        }

        /// <summary>
        /// Leaves the reader positioned on "{" without consuming it, so the caller's Peek sees it.
        /// If the input ends first, it returns with the reader exhausted.
        /// </summary>
        private static void ReadTextToJsonStart(TextReader reader)
        {
            bool found = false;
            StringBuilder sb = new StringBuilder();

            while (!found)
            {
                int c = reader.Peek();
                if (c == -1)
                    return;
                sb.Append((char)c);
                // Peek is used rather than Read, so when the loop stops on the final "l" of
                // "<html", that character is still unread. The second loop then discards it.
                if (sb.ToString().EndsWith("<html"))
                    found = true;
                else
                    reader.Read();
            }

            found = false;

            while (!found)
            {
                int c = reader.Peek();
                switch (c)
                {
                    case -1:
                        return;
                    case 0x7b: //{
                        found = true;
                        continue;
                }
                reader.Read();
            }

        }

        /// <summary>
        /// A "{path=" found at index 0 is not cut, so a string holding that marker only once comes
        /// back whole.
        /// </summary>
        private static string GetLastPathComponent(string path)
        {
            var index = path.LastIndexOf("{path=", System.StringComparison.InvariantCulture);
            return (index > 0) ? path.Substring(index) : path;
        }

        /// <summary>
        /// Sniffs and finds the first root of interest, and then parses the data and returns an object (an array this is)
        /// </summary>
        public abstract object Read();


        public string Root
        {
            get => root;
            protected set => root = value;
        }
        private string root;

        /// <summary>
        /// The Position in the source where this reader ended.  Can pass this into an OfflineParser.
        /// </summary>
        public abstract string Position
        {
            get;
        }

        /// <summary>
        /// Implementation of IDisposable, where we dispose any objects we've created during this session.
        /// </summary>
		public void Dispose()
		{
            // Disposes objects in reverse order of registration, because the container is a stack.
            while (ObjectsToDispose.Any())
                ObjectsToDispose.Pop().Dispose();
        }


        /// <summary>
        /// Finds a string using an abstract search method that implementations must pass in to FindFirstOf()  
        /// VERY IMPT: This consumes the stream when searching!  You'll addtally lose everything BEFORE the found string!
        /// </summary>
        protected abstract string FindFirstOf(System.Collections.Generic.ICollection<string> root);


    }
}
