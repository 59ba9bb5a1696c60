/*
 * Groups small conversion and formatting helpers and a few nested types in an internal class
 * marked obsolete. The static methods convert between byte, sbyte, object and char arrays and
 * render objects and collections as text, with ObjectToString handing collections to
 * CollectionToString. HashSetSupport adds duplicate-free Add and AddAll to ArrayList and exposes
 * them through ISupportSet.
 */
using System;
using System.Collections;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Transfer
{
	/*******************************/
	/// <summary>
	/// This class is no longer used
	/// </summary>
	[Obsolete("This class is no longer used")]
	internal sealed class SupportClass
	{
		/*******************************/
		public static sbyte[] ConvertToSbyteArray(byte[] byteArray)
		{
			sbyte[] sbyteArray = null;
			if (byteArray != null)
			{
				sbyteArray = new sbyte[byteArray.Length];
				// null input gives null output; the cast runs unchecked by default, so a byte of
				// 200 becomes sbyte -56, and ConvertToByteArray maps -56 back to 200.
				for (int index=0; index < byteArray.Length; index++)
					sbyteArray[index] = (sbyte) byteArray[index];
			}
			return sbyteArray;
		}
		/*******************************/
		public static byte[] ConvertToByteArray(sbyte[] sbyteArray)
		{
			byte[] byteArray = null;
			if (sbyteArray != null)
			{
				byteArray = new byte[sbyteArray.Length];
				for (int index=0; index < sbyteArray.Length; index++)
					byteArray[index] = (byte) sbyteArray[index];
			}
			return byteArray;
		}
		/*******************************/
		/// <summary>
		/// Converts a string to an array of bytes
		/// </summary>
		/// <param name="sourceString">The string to be converted</param>
		/// <returns>The new array of bytes</returns>
		public static byte[] ConvertStringToBytes(String sourceString)
		{
			// A null string throws ArgumentNullException from the encoder rather than returning
			// null like the array helpers.
			return System.Text.UTF8Encoding.UTF8.GetBytes(sourceString);
		}
		/*******************************/
		public static byte[] ConvertObjectArrayToBytes(Object[] tempObjectArray)
		{
			byte[] byteArray = null;
			if (tempObjectArray != null)
			{
				byteArray = new byte[tempObjectArray.Length];
				// Each element is unboxed with (byte), which works only for boxed byte values; a
				// boxed int such as 5 throws InvalidCastException.
				for (int index=0; index < tempObjectArray.Length; index++)
					byteArray[index] = (byte) tempObjectArray[index];
			}
			return byteArray;
		}
		/*******************************/
		public static String CollectionToString(ICollection objectCollection)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			if (objectCollection != null)
			{
				// Copying into an ArrayList gives indexed access; for a NameValueCollection this
				// enumerates its keys, and index then drives GetKey and GetValues.
				ArrayList objectCollectionList = new ArrayList(objectCollection);
				// firstEntry selects key=value output: true for a Hashtable, IDictionary or
				// NameValueCollection, or for a list whose first item is a DictionaryEntry.
				bool firstEntry =  (objectCollection is Hashtable || objectCollection is IDictionary || objectCollection is System.Collections.Specialized.NameValueCollection || (objectCollectionList.Count > 0 && objectCollectionList[0] is System.Collections.DictionaryEntry));
				for (int index=0; index < objectCollectionList.Count; index++)
				{
                    // A null element prints Resources.NullString in either mode.
                    if (objectCollectionList[index] == null)
                        result.Append(Resources.NullString);
                    else if (!firstEntry)
                        result.Append(objectCollectionList[index]);
                    else 
                    {
                        firstEntry = true;
                        if (objectCollection is System.Collections.Specialized.NameValueCollection)
                            result.Append(((System.Collections.Specialized.NameValueCollection)objectCollection).GetKey(index));
                        else
                            result.Append(((System.Collections.DictionaryEntry)objectCollectionList[index]).Key);

                        result.Append('=');
                        // For a NameValueCollection only the first value of each key is printed.
                        if (objectCollection is System.Collections.Specialized.NameValueCollection)
                            result.Append(((System.Collections.Specialized.NameValueCollection)objectCollection).GetValues(index)[0]);
                        else
                            result.Append(((System.Collections.DictionaryEntry)objectCollectionList[index]).Value);
                    }
                    if (index < objectCollectionList.Count - 1)
                        result.Append(", ");
				}
				// An ArrayList of DictionaryEntry items prints key=value pairs but keeps square
				// brackets, because the flag is cleared after the loop.
				if (firstEntry && objectCollection is ArrayList)
					firstEntry = false;

				// Example: a Hashtable holding a→1 gives "{a=1}", and an ArrayList of 1, null, 2
				// gives "[1, " + NullString + ", 2]".
				if (firstEntry)
				{
					result.Insert(0, "{");
					result.Append('}');
				}
				else 
				{
					result.Insert(0, "[");
					result.Append(']');
				}
			}
			else
				result.Insert(0, Resources.NullString);
			// A null collection returns just Resources.NullString, with no brackets.
			return result.ToString();
		}
		/*******************************/
		public static String ObjectToString(Object tempObject)
		{
			string result = string.Empty;
			if (tempObject != null)
            {
                // Strings are not ICollection, so they go to ToString; arrays and lists take the
                // collection path.
                if (tempObject is ICollection)
                    result = CollectionToString((ICollection)tempObject);
                else
                    result = tempObject.ToString();
            }
            else
                result = Resources.NullString;

			return result;
		}
		/*******************************/
		public static char[] SbyteArrayToChars(sbyte[] sbyteArray)
		{
            // A null argument comes back from ConvertToByteArray as null, and GetChars then throws
            // ArgumentNullException.
            return System.Text.UTF8Encoding.UTF8.GetChars(SupportClass.ConvertToByteArray(sbyteArray));
		}
		/*******************************/
		public static char[] BytesToChars(byte[] byteArray)
		{
            return System.Text.UTF8Encoding.UTF8.GetChars(byteArray);
		}
		/*******************************/

        #region Nested type: ReservedSupportTypeOne
        public sealed class ReservedSupportTypeOne
        {
            public ReservedSupportTypeOne()
            {
            }
        }
        #endregion

        #region Nested type: ReservedSupportTypeTwo
        public sealed class ReservedSupportTypeTwo
        {
            public ReservedSupportTypeTwo()
            {
            }
        }
        #endregion

        #region Nested type: DatagramPacket
        /// <summary>
        /// Stores the caller's buffer by reference, not as a copy, so later changes to that array
        /// are seen here.
        /// </summary>
        public sealed class DatagramPacket
        {
            private byte[] _localBuffer;
            private int _length;
            private System.Net.IPEndPoint _localEndPoint;
            private System.Net.IPAddress _ipAddress;
            private int _port = -1;

            public DatagramPacket(byte[] buffer, int length)
            {
                // length may equal the buffer size; a null buffer throws NullReferenceException
                // when Length is read.
                if (length > buffer.Length)
                    throw new System.ArgumentException("The length of the packet is greater than the length of the data");

                _localBuffer = buffer;
                _length = length;
                _localEndPoint = null;
            }

            public DatagramPacket(byte[] buffer, int length, System.Net.IPEndPoint localEndPoint)
            {
                if (length > buffer.Length)
                    throw new System.ArgumentException("The length of the packet is greater than the length of the data");

                _localBuffer = buffer;
                _length = length;
                _localEndPoint = localEndPoint;
            }
        }
        #endregion

        #region Nested type: ReservedSupportTypeThree
        public sealed class ReservedSupportTypeThree
        {
            public ReservedSupportTypeThree()
            {
            }
        }
        #endregion

        #region Nested type: HashSetSupport
        [Serializable]
        public sealed class HashSetSupport : System.Collections.ArrayList, ISupportSet
        {
            public HashSetSupport()
            {
                ;
            }

            /// <summary>
            /// Goes through AddAll, so duplicates in c are dropped, unlike ArrayList's own
            /// collection constructor.
            /// </summary>
            public HashSetSupport(System.Collections.ICollection c)
            {
                AddAll(c);
            }

            /// <summary>
            /// i is passed to ArrayList as the initial capacity.
            /// </summary>
            public HashSetSupport(int i) : base(i)
            {
                ;
            }

            /// <summary>
            /// Membership uses ArrayList.Contains, a linear Equals scan, so each Add costs O(n).
            /// Returns true only when the item was appended, and null counts like any other value,
            /// so at most one null is kept.
            /// </summary>
            public bool Add(Object obj)
            {
                bool containsValue = this.Contains(obj);
                if (!containsValue)
                    base.Add(obj);
                return !containsValue;
            }

            public bool AddAll(System.Collections.ICollection c)
            {
                // c is copied first, so when c is this set itself the enumeration walks a snapshot
                // while Add works on the live list.
                System.Collections.IEnumerator e = new ArrayList(c).GetEnumerator();
                bool setModified = false;

                while (e.MoveNext())
                    if (Add(e.Current))
                        setModified = true;

                // true if at least one new item was appended.
                return setModified;
            }

            public override Object Clone()
            {
                return MemberwiseClone();
            }
        }
        #endregion

        #region Nested type: ISupportSet
        /// <summary>
        /// Declares the bool-returning Add and AddAll that HashSetSupport implements on top of
        /// ICollection and IList.
        /// </summary>
        public interface ISupportSet : System.Collections.ICollection, System.Collections.IList
        {
            bool Add(Object obj);

            bool AddAll(System.Collections.ICollection c);
        }
        #endregion
    }
}
