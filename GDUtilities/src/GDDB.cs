/*
 * Wraps ADO.NET access for two providers behind static helpers: OleDb, which uses Oracle-style
 * sequence SQL, and SqlClient for SQL Server. The public dispatchers SequenceGetNext, ReadOneRow
 * and LookupString branch on the private nDBType. Only the static constructor assigns it, and it
 * sets MSSQL, so these dispatchers take the SQL Server path. Query methods open their own
 * connection from AppConst.DBCONNSTRING unless the caller hands in a connection and transaction.
 * They release the command, reader and connection through the Close*, Commit and Rollback helpers,
 * which also null the caller's reference so a second call does nothing. Most methods keep a caught
 * error as a message, free resources in finally, then throw a new Exception carrying that text.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

namespace GDUtilities
{
    /// <summary>
    /// handle DB specific code like sequence, prepared statements etc.
    /// </summary>
    public class GDDB
    {
        /// <summary>
        /// Selects the provider branch in the dispatchers: OLEDB routes to the Oracle-style or
        /// OleDb methods, MSSQL to the SqlClient ones.
        /// </summary>
        private enum DBTYPE
        {
            OLEDB = 0,
            MSSQL = 1,
        }

        /// <summary>
        /// Read by every dispatcher; the trailing throw in each one is reached only if this holds a
        /// value other than the two checked members.
        /// </summary>
        private static DBTYPE nDBType;

        static GDDB()
        {
            // With MSSQL set here, every dispatcher call goes to the SqlClient methods; this
            // assignment is the one place that chooses the OleDb paths instead.
            nDBType = DBTYPE.MSSQL;
        }

        /// <summary>
        /// Guards sequence names that are concatenated into SQL text, because an identifier cannot
        /// be passed as a command parameter.
        /// </summary>
        private static void CheckSeqName(string strSeqName)
        {
            // Null or empty returns without checking, so the SQL is built with an empty name and
            // that statement then fails when executed.
            if (string.IsNullOrEmpty(strSeqName))
            {   // nothing to check
                return;
            }
            // Allows only letters, digits and _ . $ # [ ], with at least one character. For
            // example, dbo.[OrderSeq] passes, while "my seq" fails on the space and "a;b" fails on
            // the semicolon.
            if (!Regex.IsMatch(strSeqName, @"^[A-Za-z0-9_\.\$#\[\]]+$"))
            {
                throw new Exception("Invalid sequence name " + strSeqName);
            }
        }

        /// <summary>
        /// On the SQL Server path this opens and commits its own connection and transaction, so the
        /// number it consumes stays taken even if the caller's later work rolls back.
        /// </summary>
        public static decimal SequenceGetNext(string strSeqName)
        {
            if (DBTYPE.OLEDB == nDBType)
            {   // Oracle
                return Oracle_SequenceGetNext(strSeqName);
            }
            else if (DBTYPE.MSSQL == nDBType)
            {   // SQL Server
                return MSSQL_SequenceGetNext(strSeqName);
            }
            throw new Exception("Unknown DBType " + nDBType + " getting sequence " + strSeqName);
        }

        /// <summary>
        /// On the SQL Server path this joins the caller's open connection and transaction, so the
        /// generated row commits or rolls back with the caller's work; the OLEDB branch ignores
        /// both and opens its own connection.
        /// </summary>
        public static decimal SequenceGetNext( string strSeqName
                                             , ref SqlConnection conn
                                             , ref SqlTransaction trans   )
        {
            if (DBTYPE.OLEDB == nDBType)
            {   // Oracle
                return Oracle_SequenceGetNext(strSeqName);
            }
            else if (DBTYPE.MSSQL == nDBType)
            {   // SQL Server
                return MSSQL_SequenceGetNext(strSeqName, ref conn, ref trans);
            }
            throw new Exception("Unknown DBType " + nDBType + " getting sequence " + strSeqName);
        }

        /// <summary>
        /// Reads nextval of an Oracle sequence by selecting it from Dual on a fresh OleDb
        /// connection; returns 0 when no row comes back.
        /// </summary>
        private static decimal Oracle_SequenceGetNext(string strSeqName)
        {
            decimal nRetTargetId = new decimal(0);
            
            OleDbConnection conn = new OleDbConnection(AppConst.DBCONNSTRING);
            OleDbCommand cmd = null;
            OleDbDataReader reader = null;
            CheckSeqName(strSeqName);
            string strSql = "SELECT " + strSeqName + ".nextval from Dual";
            string errMsg = "";
            try
            {
                conn.Open();
                cmd = new OleDbCommand(strSql, conn);
                reader = cmd.ExecuteReader();
                if (reader.Read())
                { // should be one row
                    nRetTargetId = reader.GetDecimal(0);
                }
                // Closing here releases the reader before finally disposes the command and
                // connection it reads from.
                CloseReader(ref reader);
            }
            catch (Exception xcp)
            {
                CloseReader(ref reader);
                // The failure is kept as text rather than thrown here, so finally can dispose the
                // command and connection first; the message embeds an HTML line break and the full
                // exception text.
                errMsg = "Error getting next sequence id for " + strSeqName + ".<br>  Notes:" + xcp.ToString();
            }
            finally
            {
                CloseCmd(ref cmd);
                CloseConn(ref conn);
            }
            // An empty errMsg signals success; the original exception survives only as text inside
            // the new one.
            if ("" != errMsg)
            {
                throw new Exception(errMsg);
            }
            return nRetTargetId;
        }

        /// <summary>
        /// Wraps the transactional overload in a private connection and transaction: on success the
        /// insert is committed before returning; on failure it is rolled back and the exception
        /// rethrown.
        /// </summary>
        private static decimal MSSQL_SequenceGetNext( string strSeqName )
        {
            decimal nRetTargetId = new decimal(0);
            
            SqlConnection sqlConn = null;
            SqlTransaction sqlTrans = null;
            try
            {
                sqlConn = new SqlConnection(AppConst.DBCONNSTRING);
                sqlConn.Open();
                sqlTrans = sqlConn.BeginTransaction();

                nRetTargetId = MSSQL_SequenceGetNext(strSeqName, ref sqlConn, ref sqlTrans);

                // Commit nulls sqlTrans only after it succeeds, so if Commit itself throws, the
                // catch still sees a live transaction and rolls it back.
                GDDB.Commit(ref sqlTrans);
            }
            catch (Exception xcp)
            {
                GDDB.Rollback(ref sqlTrans);
                throw xcp; // re-throw exception
            }
            finally
            {
                // Runs on both paths; CloseConn swallows errors from Close, so a failing close
                // does not replace the exception being rethrown.
                CloseConn(ref sqlConn);
            }
            return nRetTargetId;
        }

        /// <summary>
        /// The "sequence" is a table with an identity column and a junk column; each call inserts
        /// one row and reads the identity it produced. SCOPE_IDENTITY must share the insert's
        /// batch and scope, hence it runs in the same command as the insert. The caller owns
        /// conn and trans; only the commands are disposed here.
        /// </summary>
        public static decimal MSSQL_SequenceGetNext(string strSeqName, ref SqlConnection conn, ref SqlTransaction trans)
        {
            decimal nRetTargetId = new decimal(0);
            SqlCommand cmdIns = null;
            CheckSeqName(strSeqName);
            // The sequence table needs a column named junk that accepts a string, since that is
            // the only column the insert supplies.
            string strInsSql = "Insert Into " + strSeqName + " ( junk ) values ( 'a' )";
            string strIdSql = "SELECT SCOPE_IDENTITY()";

            string errMsg = "";
            try
            {
                // Passing trans is required: SqlClient refuses to run a command on a connection
                // with a pending local transaction unless the command is enlisted in it.
                cmdIns = new SqlCommand(strInsSql + "; " + strIdSql, conn, trans);
                // The INSERT yields no result set, so the first value ExecuteScalar sees is the
                // SELECT's identity.
                nRetTargetId = GDConvert.ObjToDecimal(cmdIns.ExecuteScalar());
            }
            catch (Exception xcp)
            {
                errMsg = "Error getting next sequence id for " + strSeqName + ".<br>  Notes:" + xcp.ToString();
            }
            finally
            {
                // Only the command is disposed; conn and trans stay with the caller, who must
                // commit or roll back.
                CloseCmd(ref cmdIns);
            }

            if ("" != errMsg)
            {
                throw new Exception(errMsg);
            }
            return nRetTargetId;
        }

        /// <summary>
        /// Same table-insert scheme as the SqlClient version, but over OleDb with two separate
        /// commands on one fresh connection and no transaction.
        /// </summary>
        private static decimal OleDb_SequenceGetNext(string strSeqName)
        {
            decimal nRetTargetId = new decimal(0);
            
            OleDbConnection conn = new OleDbConnection(AppConst.DBCONNSTRING);
            OleDbCommand cmdIns = null;
            OleDbCommand cmdId = null;
            CheckSeqName(strSeqName);
            string strInsSql = "Insert Into " + strSeqName + " ( junk ) values ( 'a' )";
            string strIdSql = "SELECT SCOPE_IDENTITY()";

            string errMsg = "";
            try
            {
                conn.Open();
                cmdIns = new OleDbCommand(strInsSql, conn);
                cmdId = new OleDbCommand(strIdSql, conn);                
                // The insert must run before the identity query, both on the same open connection.
                cmdIns.ExecuteNonQuery();
                nRetTargetId = GDConvert.ObjToDecimal(cmdId.ExecuteScalar());                
            }
            catch (Exception xcp)
            {
                errMsg = "Error getting next sequence id for " + strSeqName + ".<br>  Notes:" + xcp.ToString();
            }
            finally
            {
                CloseCmd(ref cmdIns);
                CloseCmd(ref cmdId);
                CloseConn(ref conn);
            }
            
            if ("" != errMsg)
            {
                throw new Exception(errMsg);
            }
            return nRetTargetId;
        }

        /// <summary>
        /// gets the next value from an oracle sequence
        /// </summary>
        /// <param name="strSeqName">name of the sequence</param>
        /// <param name="conn">connection object</param>
        /// <param name="trans">transaction object</param>
        /// <returns>the next value from the sequence</returns>
        public static decimal SequenceGetNext_InTrans(string strSeqName , ref OleDbConnection conn, ref OleDbTransaction trans)
        {
            decimal nRetTargetId = new decimal(0);
            OleDbCommand cmd = null;
            CheckSeqName(strSeqName);
            string strSql = "SELECT " + strSeqName + ".nextval from Dual";
            OleDbDataReader reader = null;
            // Enlisting in trans runs the sequence read inside the caller's transaction; conn must
            // already be open, since nothing here opens it.
            cmd = new OleDbCommand(strSql, conn, trans);
            try
            {
                reader = cmd.ExecuteReader();
                if (reader.Read())
                { // should be one row
                    nRetTargetId = reader.GetDecimal(0);
                }
                reader.Close();
            }
            catch (Exception xcp)
            {
                if (null != reader)
                {
                    reader.Close();
                }
                // The reader is closed before rethrowing so the caller's connection is free for
                // its next command or rollback.
                throw xcp; 
            }
            return nRetTargetId;
        }

        /// <summary>
        /// A DBNull field converts to an empty string through ToString; an out-of-range nField
        /// makes the indexer throw.
        /// </summary>
        public static string GetString( ref OleDbDataReader reader, int nField )
        {
            return reader[ nField ].ToString();
        }

        /// <summary>
        /// Records whether the connection was already open, so the matching CondCloseConn leaves a
        /// connection the caller opened alone and closes only one opened here.
        /// </summary>
        public static void CondOpenConn( ref OleDbConnection dbConn, ref bool bWasOpen )
        {
            if ( null == dbConn ) 
            {
                throw new Exception( "Connection Object to be opened was null" );
            }

            // Example: an already-open connection sets bWasOpen to true, Open is skipped, and
            // CondCloseConn later returns without closing.
            bWasOpen = ConnectionState.Open == dbConn.State;
            if ( !bWasOpen ) 
            {
                dbConn.Open();
            }
        }

        /// <summary>
        /// Closes, disposes and nulls the caller's reference, so calling it twice or with null does
        /// nothing.
        /// </summary>
        public static void CloseConn( ref OleDbConnection conn )
        {
            if (null == conn)
            {   // nothing to do 
                return;
            }
            
            try 
            {
                conn.Close();
            }
            catch 
            {
                // ignore errors as can get problems
                // if we have already closed the connection
            }
            // Dispose still runs after a swallowed Close error, and because conn is a ref
            // parameter, nulling it also nulls the caller's variable.
            conn.Dispose();
            conn = null;
        }

        /// <summary>
        /// Closes and disposes only when bWasOpen is false, otherwise returns without touching the
        /// connection.
        /// </summary>
        public static void CondCloseConn( ref OleDbConnection conn, bool bWasOpen )
        {
            if  ( bWasOpen )
            {   // nothing to do
                return;
            }
            if ( null == conn ) 
            {   // nothing to do 
                return;
            }
            try 
            {
                conn.Close();
            }
            catch 
            {
                // ignore errors as can get problems
                // if we have already closed the connection
            }
            conn.Dispose();
            conn = null;
        }

        /// <summary>
        /// Disposes the command and nulls the caller's reference; null is a no-op.
        /// </summary>
        public static void CloseCmd( ref OleDbCommand cmd )
        {
            if ( null == cmd )
            {   // nothing to do
                return;
            }

            cmd.Dispose();
            cmd = null;
        }

        /// <summary>
        /// Closes only if the reader is still open and nulls the reference, so both the try and
        /// catch paths above can call it without closing twice.
        /// </summary>
        public static void CloseReader( ref OleDbDataReader reader )
        {   
            if ( null == reader ) 
            {   // nothing to do
                return;
            }
            if ( !reader.IsClosed ) 
            {
                reader.Close();
            }
            reader = null;
        }

        /// <summary>
        /// Adds a typed decimal parameter with no value; for example, precision 10 and scale 2
        /// admit values up to 99999999.99. The caller sets Value on the returned parameter.
        /// </summary>
        public static OleDbParameter AddParamDecimal( ref OleDbCommand cmd, string strName, byte nPrecision, byte nScale ) 
        {
            OleDbParameter param = cmd.Parameters.Add( strName, OleDbType.Decimal );
            param.Precision = nPrecision;
            param.Scale = nScale;
            return param;
        }

        /// <summary>
        /// nSizeBytes sets the varchar length; the caller sets Value on the returned parameter.
        /// </summary>
        public static OleDbParameter AddParamVarChar( ref OleDbCommand cmd, string strName, int nSizeBytes )
        {
            OleDbParameter param = cmd.Parameters.Add( strName, OleDbType.VarChar );
            param.Size = nSizeBytes;
            return param;
        }

        /// <summary>
        /// Nulls trans only after a successful rollback, so a later Rollback or Commit on the same
        /// reference is a no-op.
        /// </summary>
        public static void Rollback( ref OleDbTransaction trans ) 
        {   
            if ( null != trans ) 
            {
                trans.Rollback();
                trans = null;
            }
        }

        /// <summary>
        /// Nulls trans after committing, so a Rollback in a caller's catch block after a successful
        /// commit does nothing.
        /// </summary>
        public static void Commit( ref OleDbTransaction trans ) 
        {   
            if ( null != trans ) 
            {
                trans.Commit();
                trans = null;
            }
        }

        /// <summary>
        /// Returns true and fills arrOut when strCmd yields a row, false when it yields none;
        /// nTargetId is the command's single parameter. Given nDBType, this goes to
        /// ReadOneRowMSSql.
        /// </summary>
        public static bool ReadOneRow( string strConn, string strCmd, decimal nTargetId, ref object[] arrOut )
        {
            bool ret;

            if (DBTYPE.OLEDB == nDBType)
            {   // Oracle
                ret = ReadOneRowOleDb(strConn, strCmd, nTargetId, ref arrOut);
            }
            else if (DBTYPE.MSSQL == nDBType)
            {   // SQL Server
                ret = ReadOneRowMSSql(strConn, strCmd, nTargetId, ref arrOut);
            }
            else
            {
                throw new Exception("Unknown DB type in GDDB Utility");
            }

            return ret;
        }

        /// <summary>
        /// gets the first row selected (hopefully only 1 row from the sp)
        /// gets all columns values into arrOut (should have the same number of arrOut
        /// items as the sp has columns returned
        /// </summary>
        /// <param name="strConn">connection string</param>
        /// <param name="strCmd">sp to exec</param>
        /// <param name="nTargetId">param value to go into this sp</param>
        /// <param name="arrOut">array to return column values into</param>
        /// <returns>true = row found, false not found</returns>
        public static bool ReadOneRowOleDb( string strConn, string strCmd, decimal nTargetId, ref object[] arrOut )
        {
            bool bRet = false;
            string errMsg = string.Empty;
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            OleDbDataReader reader = null;
            try
            {
                conn = new OleDbConnection(strConn);
                conn.Open();
                cmd = new OleDbCommand(strCmd, conn);
                
                // OleDb command would appear to bind parameters
                // not by name but by order in the command. We currently
                // declare @id first so should be okay
                cmd.Parameters.AddWithValue("id", nTargetId ); // field="cmi_id" needed a "cmi_id" parameter
                reader = cmd.ExecuteReader();
                if (reader.Read())
                { // should only be 1 row
                    // GetValues copies as many columns as fit in arrOut, so a shorter array drops
                    // trailing columns and a longer one keeps its extra slots unchanged.
                    reader.GetValues(arrOut);
                    bRet = true;
                }
                CloseReader( ref reader );
            }
            catch (Exception xcp)
            {
                CloseReader( ref reader );
                errMsg = "Error getting values " + xcp.ToString();
                arrOut.Initialize(); // clear out old bad values if any
            }
            finally
            {
                CloseCmd(ref cmd);
                CloseConn(ref conn);
            }
            if ( string.Empty != errMsg )
            {
                throw new Exception(errMsg);
            }
            return bRet;
        }

        /// <summary>
        /// Lookup value as string from sql server table (based on sql)
        /// </summary>
        /// <param name="sQry">query to run</param>
        /// <param name="Target">"pi_Target" item to select from DB</param>
        /// <returns>selected item</returns>
        public static string LookupString(string sQry, object Target)
        {
            if (DBTYPE.OLEDB == nDBType)
            {   // Oracle
                return LookupStringOleDb(sQry, Target);
            }
            else if (DBTYPE.MSSQL == nDBType)
            {   // SQL Server
                return LookupStringMSSql(sQry, Target);
            }
            
            throw new Exception("Unknown DB Type in GDDB Utility");
        }

        /// <summary>
        /// Returns the first column of the first row as text, or an empty string when there are no
        /// rows; Target is bound under the name target, which OleDb matches by position, so it
        /// fills sQry's first placeholder.
        /// </summary>
        public static string LookupStringOleDb(string sQry, object Target)
        {
            string strRet = "";
            OleDbConnection cn = new OleDbConnection(AppConst.DBCONNSTRING);

            OleDbCommand cmd = null;
            OleDbDataReader rdr = null;
            try
            {
                cn.Open();
                cmd = new OleDbCommand(sQry, cn);
                cmd.Parameters.AddWithValue("target", Target);
                rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    strRet = rdr[0].ToString();
                }

                CloseReader(ref rdr);
            }
            catch (Exception xcp)
            {
                // Wraps any failure with the target value and the query text; finally still runs
                // and closes the reader, command and connection.
                throw new Exception("Failed to lookup item id " + Target + " using query<br>" + sQry + "<br>" + xcp.ToString());
            }
            finally
            {
                // After success rdr is already null from CloseReader, so this acts only when the
                // read failed.
                if (null != rdr)
                {
                    CloseReader(ref rdr);
                }
                CloseCmd(ref cmd);
                CloseConn(ref cn);
            }
            return strRet;
        }


        /// <summary>
        /// Same as the OleDb overload: a DBNull field yields an empty string through ToString.
        /// </summary>
        public static string GetString(ref SqlDataReader reader, int nField)
        {
            return reader[nField].ToString();
        }

        /// <summary>
        /// bWasOpen tells the matching CondCloseConn whether the connection was already open.
        /// </summary>
        public static void CondOpenConn(ref SqlConnection dbConn, ref bool bWasOpen)
        {
            if (null == dbConn)
            {
                throw new Exception("Connection Object to be opened was null");
            }

            // Same rule as the OleDb overload: true means the caller owns the open connection and
            // CondCloseConn must leave it open.
            bWasOpen = ConnectionState.Open == dbConn.State;
            if (!bWasOpen)
            {
                dbConn.Open();
            }
        }

        /// <summary>
        /// Same close, swallow, dispose and null sequence as the OleDb overload.
        /// </summary>
        public static void CloseConn(ref SqlConnection conn)
        {
            if (null == conn)
            {   // nothing to do 
                return;
            }

            try
            {
                conn.Close();
            }
            catch
            {
                // ignore errors as can get problems
                // if we have already closed the connection
            }
            conn.Dispose();
            conn = null;
        }

        /// <summary>
        /// Returns early when bWasOpen is true, leaving a connection the caller opened for its
        /// owner to close.
        /// </summary>
        public static void CondCloseConn(ref SqlConnection conn, bool bWasOpen)
        {
            if (bWasOpen)
            {   // nothing to do
                return;
            }
            if (null == conn)
            {   // nothing to do 
                return;
            }
            try
            {
                conn.Close();
            }
            catch
            {
                // ignore errors as can get problems
                // if we have already closed the connection
            }
            conn.Dispose();
            conn = null;
        }

        public static void CloseCmd(ref SqlCommand cmd)
        {
            if (null == cmd)
            {   // nothing to do
                return;
            }

            cmd.Dispose();
            cmd = null;
        }

        public static void CloseReader(ref SqlDataReader reader)
        {
            if (null == reader)
            {   // nothing to do
                return;
            }
            if (!reader.IsClosed)
            {
                reader.Close();
            }
            reader = null;
        }

        /// <summary>
        /// Typed decimal parameter with no value; precision and scale bound the digits as in the
        /// OleDb overload.
        /// </summary>
        public static SqlParameter AddParamDecimal(ref SqlCommand cmd, string strName, byte nPrecision, byte nScale)
        {
            SqlParameter param = cmd.Parameters.Add(strName, SqlDbType.Decimal);
            param.Precision = nPrecision;
            param.Scale = nScale;
            return param;
        }

        public static SqlParameter AddParamVarChar(ref SqlCommand cmd, string strName, int nSizeBytes)
        {
            SqlParameter param = cmd.Parameters.Add(strName, SqlDbType.VarChar);
            param.Size = nSizeBytes;
            return param;
        }

        public static void Rollback(ref SqlTransaction trans)
        {
            if (null != trans)
            {
                trans.Rollback();
                trans = null;
            }
        }

        /// <summary>
        /// Nulls trans only after a successful commit, so a failed commit leaves it set for
        /// Rollback.
        /// </summary>
        public static void Commit(ref SqlTransaction trans)
        {
            if (null != trans)
            {
                trans.Commit();
                trans = null;
            }
        }

        /// <summary>
        /// SqlClient counterpart of ReadOneRowOleDb and the path ReadOneRow takes: strCmd runs with
        /// one parameter named id holding nTargetId, and the first row's columns land in arrOut.
        /// </summary>
        public static bool ReadOneRowMSSql(string strConn, string strCmd, decimal nTargetId, ref object[] arrOut)
        {
            bool bRet = false;
            string errMsg = string.Empty;
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            try
            {
                conn = new SqlConnection(strConn);
                conn.Open();
                cmd = new SqlCommand(strCmd, conn);

                cmd.Parameters.AddWithValue("id", nTargetId); // field="cmi_id" needed a "cmi_id" parameter
                reader = cmd.ExecuteReader();
                if (reader.Read())
                { // should only be 1 row
                    reader.GetValues(arrOut);
                    bRet = true;
                }
                CloseReader(ref reader);
            }
            catch (Exception xcp)
            {
                CloseReader(ref reader);
                errMsg = "Error getting values " + xcp.ToString();
                arrOut.Initialize(); // clear out old bad values if any
            }
            finally
            {
                CloseCmd(ref cmd);
                CloseConn(ref conn);
            }
            if (string.Empty != errMsg)
            {
                throw new Exception(errMsg);
            }
            return bRet;
        }

        /// <summary>
        /// Lookup value as string from sql server table (based on sql)
        /// </summary>
        /// <param name="sQry">query to run</param>
        /// <param name="Target">"pi_Target" item to select from DB</param>
        /// <returns>selected item</returns>
        public static string LookupStringMSSql(string sQry, object Target)
        {
            // SqlClient counterpart of LookupStringOleDb and the branch LookupString takes; sQry
            // must reference the value through the parameter named target.
            string strRet = "";
            SqlConnection cn = new SqlConnection(AppConst.DBCONNSTRING);
            SqlCommand cmd = null;
            SqlDataReader rdr = null;
            try
            {
                cn.Open();
                cmd = new SqlCommand(sQry, cn);
                cmd.Parameters.AddWithValue("target", Target);
                rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    strRet = rdr[0].ToString();
                }

                CloseReader(ref rdr);
            }
            catch (Exception xcp)
            {
                throw new Exception("Failed to lookup item id " + Target + " using query<br>" + sQry + "<br>" + xcp.ToString());
            }
            finally
            {
                if (null != rdr)
                {
                    CloseReader(ref rdr);
                }
                CloseCmd(ref cmd);
                CloseConn(ref cn);
            }
            return strRet;
        }

        #region Statics

        /// <summary>
        /// Reads a column by name, mapping DBNull to an empty string; a name not in the result
        /// makes the indexer throw, and the catch passes that exception on.
        /// </summary>
        public static string ReturnEmtyStringIfNull(IDataReader reader, string sField)
        {
            string sFieldValue = string.Empty;

            try
            {
                if (reader[sField] != DBNull.Value)
                {
                    sFieldValue = reader[sField].ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sFieldValue;
        }
        #endregion

        /// <summary>
        /// Maps null or empty to DBNull.Value for use as a parameter value; whitespace such as " "
        /// is returned unchanged.
        /// </summary>
        public static object ReturnNullValueIfEmpty(string sColumnValue)
        {
			if (string.IsNullOrEmpty(sColumnValue))
			{
				return DBNull.Value;
			}
			else
			{
                return sColumnValue;
			}
		}
    }
}
