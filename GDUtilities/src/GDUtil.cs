/*
 * Static helpers for an ASP.NET Web Forms application. They cover token scanning in text, file and
 * report downloads written to an HttpResponse, form-field checks that append HTML messages and
 * recolour a label, and hex and multi-select string conversions. They also cover syntax checks by
 * regular expression and file hashing and upload-folder handling. The helpers share no state. The
 * date helpers treat year 1801 as the "no date" marker, and the conversion helpers detect parse
 * failure by comparing GDConvert results against the default they pass in.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Configuration;
using System.Text;

namespace GDUtilities
{
    public class GDUtil
    {
        /// <summary>
        /// Single-letter flags for yes/no values stored as strings.
        /// </summary>
        public const string     FLAG_YES        = "Y";
        public const string     FLAG_NO         = "N";
	    /// <summary>
	    /// Each newline, carriage return and tab becomes one space, so "a\r\nb" becomes "a  b" with
	    /// two spaces; a null input throws.
	    /// </summary>
	    public static string WhitespaceToSpace ( string strIn )
	    {
		    string strReturn = strIn;
		    strReturn = strReturn.Replace("\n"," ");
		    strReturn = strReturn.Replace("\r"," ");
		    strReturn = strReturn.Replace("\t"," ");
		    return strReturn;
	    }

	    public static int FirstIndexOf ( string strTarget, string[] arrTokens, ref int TokenIndex )
	    {
		    // Searches from the start of the string.
		    return GDUtil.FirstIndexOf ( strTarget, arrTokens, ref TokenIndex, 0 );
	    }
	    /// <summary>
	    /// Returns the lowest position at or after nAt where any token occurs, and sets TokenIndex
	    /// to that token's index in arrTokens. Both are -1 when no token occurs.
	    /// </summary>
	    public static int FirstIndexOf ( string strTarget, string[] arrTokens, ref int TokenIndex, int nAt )
	    {
		    // Length + 1 lies beyond any real match, so it means "nothing found yet". Example:
		    // target "a;b,c" with tokens {",", ";"}: "," is found at 3, then ";" at 1 is lower, so
		    // the result is 1 and TokenIndex is 1.
		    int nFirst = strTarget.Length + 1;
		    int nTemp = 0;
		    int nIndex = -1;
		    foreach ( string strToken in arrTokens )
		    {
			    nIndex++;
			    // An empty token matches at nAt itself, and an nAt beyond the string's length
			    // throws ArgumentOutOfRangeException.
			    nTemp = strTarget.IndexOf ( strToken, nAt );
			    // Strict < keeps the earlier token on ties: with tokens {"ab", "a"} both found at
			    // 0, TokenIndex stays 0.
			    if ( (-1 != nTemp) && (nTemp < nFirst) )
			    {
				    TokenIndex = nIndex;
				    nFirst = nTemp;
			    }
		    }
		    if ( (strTarget.Length + 1) == nFirst )
		    {
			    TokenIndex = -1;
			    return -1;
		    }
		    return nFirst;
	    }
        
        // Send a browser response to user's download action
        public static void SendFileToResponse ( System.Web.HttpResponse Response, string strTargetFile, string strOutputName )
        {
		    // Forces a download under strOutputName; the name goes into the header unquoted.
		    Response.AddHeader("Content-Type",  "application/octet-stream");
		    Response.AddHeader("Content-Disposition","attachment; filename="+strOutputName+";");
            
			// The whole file is read into memory in a single Read call, with its length cast to
			// int.
			System.IO.FileStream fs=new System.IO.FileStream(strTargetFile,System.IO.FileMode.Open);
			long iFileSize=fs.Length;
			byte[] b=new byte[iFileSize];
			fs.Read(b,0,(int)iFileSize);
			fs.Close();

			Response.BinaryWrite(b);
    		Response.Flush();
		    // End stops the rest of the page from running, so code after this call in the request
		    // does not execute.
		    Response.End();
        }

		public static void SendStringToResponse(HttpResponse Response, string strOutput, string strOutputName)
		{
			// The string is sent as given under an Excel content type.
			Response.AddHeader("Content-Type", "application/xls");
			Response.AddHeader("Content-Disposition", "attachment; filename=" + strOutputName + ";" );
            
			StringWriter sw = new StringWriter();
			// Writing through an HtmlTextWriter into a StringWriter leaves the text unchanged, so
			// sw ends up holding strOutput.
			System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(sw);
			hw.Write(strOutput);

			Response.Write(sw.ToString());
    		Response.Flush();
		    Response.End();
		}
        
        
        /// <summary>
        /// Renders the table as an HTML grid and downloads it under the fixed name MyReport.xls.
        /// </summary>
        public static void DataTableToExcel(System.Data.DataTable dt, System.Web.HttpResponse response)
        {
            response.Clear();
            response.Buffer = true;	// must use a buffer to write output!
            // An empty Charset leaves the charset out of the Content-Type header.
            response.Charset = "";
            response.AddHeader("Content-Type","application/xls");

			response.AddHeader("Content-Disposition","attachment; filename=MyReport.xls;");

			StringWriter sw = new StringWriter();
			System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(sw);
			
			//Create a dummy DataGrid for export
			System.Web.UI.WebControls.DataGrid dg = new System.Web.UI.WebControls.DataGrid();
			// A throwaway DataGrid turns the rows into an HTML table without being placed on any
			// page.
			dg.DataSource = dt;
			dg.DataBind();
			dg.RenderControl( htw );
			
			//Write the output
			response.Write( sw.ToString() );
			
			//Flush Buffer and end response
			response.Flush();
			// Close ends the connection after the flush; no End follows, so the page keeps running
			// after this returns.
			response.Close();
        }

        public static void DataGridToExcel(System.Web.UI.WebControls.DataGrid dg, HttpResponse response, string sFileName)
        {
            // Headers and any buffered output are cleared first, so only the grid reaches the
            // browser.
            response.ClearHeaders();
            response.Clear();
            response.Buffer = true;	// must use a buffer to write output!
            response.Charset = "";
            response.ContentType = "application/vnd.ms-excel";

            // strip extra chars from file names
            sFileName = sFileName.Replace(' ', '_');
            // Example: "Q1 Report/West" becomes "Q1_Report_West".
            sFileName = sFileName.Replace('\\', '_');
            sFileName = sFileName.Replace('/', '_');
		    string sTemp = "attachment; filename="+sFileName+";";
            response.AppendHeader("Content-Disposition", sTemp);

            // render the datagrid
			StringWriter sw = new StringWriter();
			System.Web.UI.HtmlTextWriter htw = new System.Web.UI.HtmlTextWriter(sw);
			// The grid renders with whatever data it is already bound to; it is not rebound here.
			dg.RenderControl( htw );
            
			//Write the output
			response.Write( sw.ToString() );
			
			//Flush Buffer and end response
			response.Flush();
			response.Close();
            // End after Close stops the rest of the page from running.
            response.End();
        }
	    
        public static string DateToString ( DateTime dateIn )
	    {
		    // Years up to 1801 are the "no date" marker and show as blank; any other date uses the
		    // current culture's short date format.
		    if ( dateIn.Year <= 1801 )
			    return "";
		    return dateIn.ToShortDateString();
	    }
	    public static string PositiveValueToString ( decimal nValue )
	    {
		    // Zero counts as positive here; negative values show as blank.
		    if ( nValue >= 0 )
			    return nValue.ToString();
		    return "";
	    }
	    
    	public static bool isValidDate ( string strDate )
	    {
            bool blRetval = true;

            try {

                // Parsing uses the current culture, so "03/04/2020" may be read as March or April
                // depending on the server. Years before 1792 are rejected.
                DateTime t = DateTime.Parse(strDate);
                if (t.Year < 1792 || t.Year > 9999)
                    throw new System.Exception();
            }
            catch (Exception e)
            {
                e.ToString();
                blRetval = false;
            }

            return (blRetval);
	    }
	    public static void InputDateCheck ( ref Label lblField, string sIn, ref string sValidation, Color normclr, Color errclr)
	    {
		    // The colour is reset first, so a field that has been corrected since the last check
		    // loses its error highlight.
		    lblField.BackColor = normclr;
		    
		    if ( sIn != "" )
		    {
			    // A result in year 1801 is taken as a failed parse by the check below.
			    DateTime dt = GDConvert.ObjToDateTime(sIn, AppConst.CDT_INIT_DATETIME());
			    if ( 1801 == dt.Year )
			    {
				    sValidation += "<b>" + lblField.Text + "</b> must be a valid date (or blank).<br>";
				    lblField.BackColor = errclr;
				    return;
			    }
			
			    // Parsed dates must fall between 1900 and 3000 inclusive; 1899 or 3001 adds a
			    // message.
			    if ( dt.Year < 1900 || dt.Year > 3000 )
			    {
				    sValidation += "<b>" + lblField.Text + "</b> can only be a year between 1900 and 3000.<br>";
				    lblField.BackColor = errclr;
			    }
		    }
	    }
	    public static void InputIntCheck ( ref Label lblField, string sIn, ref string sValidation, Color normclr, Color errclr)
	    {
		    lblField.BackColor = normclr;
		    
		    if ( sIn != "" )
		    {
                // -1 is the failure marker, so the literal input "-1" is reported the same as text
                // that is not a number.
                int nVal = GDConvert.ObjToInt(sIn, -1);
                if (-1 == nVal)
			    {
				    sValidation += "<b>" + lblField.Text + "</b> must be a positive number (or blank).<br>";
				    lblField.BackColor = errclr;
			    }
		    }
	    }
	    public static void InputDecimalCheck ( ref Label lblField, string sIn, ref string sValidation, Color normclr, Color errclr)
	    {
		    lblField.BackColor = normclr;
            
		    if ( sIn != "" )
		    {
                // As in InputIntCheck, an input of exactly -1 is reported the same as unparseable
                // text.
                Decimal nVal = GDConvert.ObjToDecimal(sIn, -1);
                if (-1 == nVal)
			    {
				    sValidation += "<b>" + lblField.Text + "</b> must be a positive number (or blank).<br>";
				    lblField.BackColor = errclr;
			    }
		    }
	    }
	    public static void InputStrReqCheck ( ref Label lblField, string sIn, ref string sValidation, Color normclr, Color errclr)
	    {
		    lblField.BackColor = normclr;
		    
		    // Only the exact empty string fails; whitespace such as " " passes.
		    if ( sIn == "" )
		    {
			    sValidation += "<b>" + lblField.Text + "</b> cannot be blank.<br>";
			    lblField.BackColor = errclr;
		    }
	    }
	    
	    /// <summary>
	    /// A missing key gives "" instead of throwing. Keys are compared as boxed ints, so an entry
	    /// keyed by another numeric type, such as long 5, does not match nKey 5.
	    /// </summary>
	    public static string Hashtable_CleanGet ( ref Hashtable ht, int nKey )
	    {
		    if ( false == ht.ContainsKey(nKey) )
			    return "";
		    return ht[nKey].ToString();
	    }
        
		/// <summary>
		/// Takes an array of bytes and converts it to a string formatted as Hex.
		/// </summary>
        public static string BytesToHexString(byte[] input)
        {
            // Two uppercase hex digits per byte: {0x0A, 0xFF} becomes "0AFF". 64 is only the
            // starting capacity.
            StringBuilder hexString = new StringBuilder(64);

            for (int i = 0; i < input.Length; i++)
                hexString.Append(String.Format("{0:X2}", input[i]));

            return hexString.ToString();
        }


		/// <summary>
		/// Takes a Hex string and converts it to an array of bytes.
		/// </summary>
        public static byte[] HexStringToBytes(string input)
        {
            int j = 0;

            // Each pair of characters is one byte, so "0AFF" gives {10, 255}, and either letter
            // case parses. An odd-length string throws IndexOutOfRangeException when the last pair
            // is read, and non-hex characters throw FormatException.
            byte[] returnBytes = new byte[input.Length / 2];
            char[] arrInput = input.ToCharArray();

            StringBuilder sb = new StringBuilder(4);
            for (int i = 0; i < input.Length; i+=2)
            {
                sb.Length = 0;
                sb.Append(arrInput[i]);
                sb.Append(arrInput[i+1]);

                returnBytes[j++] = Byte.Parse(sb.ToString(), System.Globalization.NumberStyles.HexNumber);
            }
            return returnBytes;
        }

		/// <summary>
		/// Returns number of bytes to be created if a hex string is parsed.
		/// </summary>
        public static int HexStringBytesCount(string input)
        {
            // Integer division: a five-character string counts as 2 bytes.
            return input.Length / 2;
        }

        /// <summary>
        /// Every character of sSeperator acts as a separator, and items that don't parse as int are
        /// dropped. Example: "1,x;3" with ",;" gives [1, 3].
        /// </summary>
        public static IntArrayList MultiselectParseCattedValue_ToInt ( string sConcatValue, string sSeperator )
        {
            int nTemp;
            IntArrayList arrRetval = new IntArrayList();
            string[] arrValues = null;
            char[] arrSeperator = sSeperator.ToCharArray();

            if ( 0 == arrSeperator.Length )
            {
                // With no separator, the whole string is parsed as one item.
                nTemp = GDConvert.ObjToInt ( sConcatValue, -9999 );
                // -9999 is the failure marker, so an item that really is -9999 is dropped as well.
                if ( -9999 != nTemp )
                    arrRetval.Add ( nTemp );
            }
            else
            {
                arrValues = sConcatValue.Split ( arrSeperator );
                foreach ( string sItem in arrValues )
                {
                    nTemp = GDConvert.ObjToInt ( sItem, -9999 );
                    if ( -9999 != nTemp )
                        arrRetval.Add ( nTemp );
                }
            }
            return arrRetval;
        }
    
	    /// <summary>
	    /// Empty items are kept: "a,,b" with "," gives {"a", "", "b"}. An empty separator returns
	    /// the whole string as the only element.
	    /// </summary>
	    public static string[] MultiselectParseCattedValue ( string sConcatValue, string sSeperator  )
	    {
		    string[] arrRetval = null;
            char[] arrSeperator = sSeperator.ToCharArray();

            if ( 0 == arrSeperator.Length )
            {
			    arrRetval = new string[1];
			    arrRetval[0] = sConcatValue;
            }
            else
                arrRetval = sConcatValue.Split(arrSeperator);
            
		    return arrRetval;
	    }
	    /// <summary>
	    /// Each item is prefixed with the separator and the leading one is then removed: {"a", "b"}
	    /// with ',' builds ",a,b", then "a,b". An empty array gives "".
	    /// </summary>
	    public static string MultiselectBuildCattedValue ( string[] arrIn, char cSeperator )
	    {
		    string sReturn = "";
		    for ( int nCtrs = 0; nCtrs < arrIn.Length; nCtrs++ )
		    {
			    sReturn += (cSeperator + arrIn[nCtrs]);
		    }
		    if ( sReturn.Length > 0 )
			    sReturn = sReturn.Remove(0,1);
		    return sReturn;
	    }
	    public static string MultiselectBuildCattedValue ( StringArrayList arrIn, char cSeperator )
	    {
		    string sReturn = "";
		    for ( int nCtrs = 0; nCtrs < arrIn.Count; nCtrs++ )
		    {
			    sReturn += (cSeperator + arrIn[nCtrs]);
		    }
		    if ( sReturn.Length > 0 )
			    sReturn = sReturn.Remove(0,1);
		    return sReturn;
	    }
	    public static string MultiselectBuildCattedValue ( DecimalArrayList arrIn, char cSeperator )
	    {
		    string sReturn = "";
		    for ( int nCtrs = 0; nCtrs < arrIn.Count; nCtrs++ )
		    {
			    // The decimals are formatted with the current culture.
			    sReturn += (cSeperator + arrIn[nCtrs].ToString());
		    }
		    if ( sReturn.Length > 0 )
			    sReturn = sReturn.Remove(0,1);
		    return sReturn;
	    }


	    #region VALIDATION SYNTAX HELPER
	    public static bool ValidatePhoneNumberSyntax (string sPhoneNumber)
	    {
		    bool blReturn = false;
		    // Anything shorter than AppConst.PHONE_NUMBER_LENGTH after trimming fails before the
		    // pattern is tried.
		    if (sPhoneNumber.Trim().Length < AppConst.PHONE_NUMBER_LENGTH)
			    return blReturn;

		    // Accepts, in order: an optional country code of 1–3 digits, an optional 3-digit area
		    // code in optional parentheses, a 3-character block and a block of 4 or more
		    // characters (letters or digits), and an optional extension of x, X or ext followed by
		    // 2–5 digits.
		    string strRegEx = @"^(?:(?:[\+]?(?<CountryCode>[\d]{1,3}(?:[ ]+|[\-.])))?[(]?(?<AreaCode>[\d]{3})[\-/)]?(?:[ ]+)?)?(?<Number>(?<Number1>[a-zA-Z0-9]{3})(?:[\-. ]?)(?<Number2>[a-zA-Z0-9]{4,}))(?:[ \-](?:(?:[xX]|ext)[ \-](?<extn>\d{2,5})))?$";
		    Regex patternCompare = new Regex(strRegEx);

		    blReturn = patternCompare.IsMatch(sPhoneNumber.Trim());
		    return blReturn;
	    }

	    public static bool ValidateEmailAddressSyntax ( string sEmailAddress )
	    {
		    bool blReturn = true;
		    // The address must end in one or two labels of 2–3 letters, so endings like ".com" and
		    // ".co.uk" pass, while a final label of four or more letters fails.
		    string strPattern = @"^[\w\.\-]+@[a-zA-Z0-9\-]+(\.[a-zA-Z0-9\-]{1,})*(\.[a-zA-Z]{2,3}){1,2}$"; 
		    blReturn = Regex.IsMatch(sEmailAddress.Trim(), strPattern);

		    return blReturn;
	    }

	    public static bool ValidateURLSyntax ( string URL )
	    {
		    bool blReturn = true;
		    // Accepts an optional http, https, ftp or ftps scheme, then a dotted host name or four
		    // dot-separated groups of 1–3 digits, an optional port of up to 5 digits, an optional
		    // path and an optional query; a # fragment is not accepted.
		    string strPattern = @"(?:(?:(?:^(?:ht|f)tps?://)|^)(?:(?:(?:(?:(?:[a-zA-Z\d](?:(?:[a-zA-Z\d]|-)*[a-zA-Z\d])?)\.)+(?:[a-zA-Z](?:(?:[a-zA-Z\d]|-)*[a-zA-Z\d])?))|(?:(?:\d{1,3})(?:\.(?:\d{1,3})){3}))(?::(?:\d{1,5}))?)(?:(?:/(?:(?:(?:(?:[a-zA-Z\d$\-_.+!*'(),]|(?:%[a-fA-F\d]{2}))|[;:@&=])*)(?:/(?:(?:(?:[a-zA-Z\d$\-_.+!*'(),]|(?:%[a-fA-F\d]{2}))|[;:@&=])*))*))?(?:\?(?:(?:(?:[a-zA-Z\d$\-_.+!*'(),]|(?:%[a-fA-F\d]{2}))|[;:@&=])*))?)?$)";
		    blReturn = Regex.IsMatch(URL.Trim(), strPattern);
		    return blReturn;
	    }
    
        /// <summary>
        /// Checks strength of the string
        /// </summary>
        /// <param name="sTest">The string to check</param>
        /// <param name="nLen">Minimum length</param>
        /// <param name="nNonLetter">Minimum number of non letter</param>
        /// <returns>result of the string check</returns>
        public static bool IsStrongPass(string sTest, decimal nLen, decimal nNonLetter)
        {
            // Passes only if the length is at least nLen and at least one, and at least nNonLetter,
            // characters are outside A-Z and a-z.
            if (sTest.Length < nLen)
            {
                return false;
            }


            Regex r = new Regex(".*[^a-zA-Z]+.*", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (!r.IsMatch(sTest))
            {
                return false;
            }

            // Counts every character outside A–Z and a–z, so digits, spaces and accented letters
            // all count: "abc12!" counts 3.
            if (Regex.Matches(sTest, "[^a-zA-Z]").Count < nNonLetter)
            {
                return false;
            }

            return true;
        }
	    #endregion
	    
		/// <summary>
        /// To be used for small files
		/// </summary>
		/// <param name="fileName">The full path of the file</param>
		public static string GetMD5HashFromFile(string fileName)
        {
            // The file is opened read-only, and the digest reads the whole stream.
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            // Base64 of the 16-byte MD5 digest, which is always 24 characters.
            return Convert.ToBase64String(retVal);
        }

        /// <summary>
        /// To be used for small files
        /// </summary>
        /// <param name="fileContents">The contents of the file</param>
        public static string GetMD5HashFromFileStream(byte[] fileContents)
        {
                // Produces the same string as GetMD5HashFromFile for the same bytes, so the two
                // results can be compared.
                using (System.IO.MemoryStream fileStream = new System.IO.MemoryStream(fileContents, false))
                {
                    System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] retVal = md5.ComputeHash(fileStream);

                    return Convert.ToBase64String(retVal);
                }
        }

		/// <summary>
		/// Caculates the CRC32 Hash of a file to the best of the file server's available capabilities.
		/// </summary>
		/// <param name="fileName">The Full Path of the file.</param>
		/// <returns>The CRC32 Hash of the file</returns>
		public static string GetCRC32HashFromFile(string fileName)
		{
			int hashResult = 0;
			// FileMode.Open is used, so a missing file throws FileNotFoundException.
			using(FileStream fs = new FileStream(fileName, FileMode.Open))
			{
				hashResult = CRC32.Compute(fs);
			}
			// Uppercase hex without leading zeros: a hash of 0x00ABCDEF prints as "ABCDEF", so
			// strings from elsewhere need the same formatting to compare equal.
			return hashResult.ToString("X");
		}

        /// <summary>
        /// Caculates the CRC32 Hash of a file stream to the best of the file server's available capabilities.
        /// </summary>
        /// <param name="fileContents">The contents of the file.</param>
        /// <returns>The CRC32 Hash of the file stream</returns>
        public static string GetGetCRC32HashFromFileStream(byte[] fileContents)
        {
            // create a memory stream based on the file contents
            using (System.IO.MemoryStream fileStream = new System.IO.MemoryStream(fileContents, false))
            {
                // Same formatting as GetCRC32HashFromFile, so equal bytes give equal strings.
                return CRC32.Compute(fileStream).ToString("X");
            }
        }

		/// <summary>
		/// Caculates the CRC16 Hash of a file to the best of the file server's available capabilities.
		/// </summary>
		/// <param name="fileName">The Full Path of the file.</param>
		/// <returns>The CRC16 Hash of the file</returns>
		public static string GetCRC16HashFromFile(string fileName)
		{
			int hashResult = 0;
			using(FileStream fs = new FileStream(fileName, FileMode.Open))
			{
				hashResult = CRC16.Compute(fs);
			}
			// Uppercase hex without leading zeros, the same as the CRC32 variant.
			return hashResult.ToString("X");
		}

        /// <summary>
        /// Caculates the CRC16 Hash of a file stream to the best of the file server's available capabilities.
        /// </summary>
        /// <param name="fileContents">The contents of the file.</param>
        /// <returns>The CRC16 Hash of the file stream</returns>
        public static string GetGetCRC16HashFromFileStream(byte[] fileContents)
        {
            // create a memory stream based on the file contents
            using (System.IO.MemoryStream fileStream = new System.IO.MemoryStream(fileContents, false))
            {
                // Same formatting as GetCRC16HashFromFile, so equal bytes give equal strings.
                return CRC16.Compute(fileStream).ToString("X");
            }
        }
        /// <summary>
        /// Deletes uploaded files.
        /// </summary>
        public static Boolean DeleteUploadedFiles(List<string> fileList)
        {
            // Files are deleted in list order. The first failure stops the loop, leaves earlier
            // deletions in place and returns false with the error discarded. A path that doesn't
            // exist is not a failure, and an empty list returns true.
            Boolean retVal = false;

            try
            {
                foreach (string file in fileList)
                {
                    System.IO.File.Delete(file);
                }
                retVal = true;
            }
            catch
            { }

            return retVal;
        }

        /// <summary>
        /// Gets file path. Creates the necessary subfolders if it doesnt exist.
        /// </summary>
        public static string GetFilePath(string sFileID)
        {
            string sPath = "";

            // A missing UploadFileLocation setting is null, so Trim throws; a blank setting leaves
            // sPath empty.
            if (!string.IsNullOrEmpty(ConfigurationSettings.AppSettings["UploadFileLocation"].Trim()))
            {
                sPath = ConfigurationSettings.AppSettings["UploadFileLocation"].Trim();
            }
       
            string sFilePath = "";
			string sLevelone = "";
			string sLeveltwo = "";

            try
            {
                // The ID is split into folders: "ABCDEFGH" gives AB, then AB\CDE, and the returned
                // path AB\CDE\FGH. IDs shorter than five characters throw
                // ArgumentOutOfRangeException.
                sLevelone = sFileID.Substring(0, 2);
                
                sFilePath = sLevelone ;

                if (!System.IO.Directory.Exists(sFilePath))
                {
                    // Folders are created under sPath, which is joined with no separator added;
                    // the returned value does not include sPath.
                    System.IO.Directory.CreateDirectory((sPath+sFilePath));
                }

                sLeveltwo = sFileID.Substring(2, 3);

                sFilePath = sLevelone + @"\" + sLeveltwo;

                if (!System.IO.Directory.Exists(sFilePath))
                {
                    System.IO.Directory.CreateDirectory((sPath + sFilePath));
                }

                // With a five-character ID the remainder is empty, so the result ends in a
                // backslash.
                return (sFilePath + @"\" + sFileID.Substring(5));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
