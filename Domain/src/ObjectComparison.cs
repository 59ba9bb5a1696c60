using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Domain {
    #region Class ObjectComparison
    /// <summary>
    /// Object that represents the result of a comparison of two objects
    /// </summary>
    public class ObjectComparison {
        #region Class Fields
        private string mSubTitle;
        private object mObject1;
        private object mObject2;
        private string mName1;
        private string mName2;
        private bool mObjectTypeMatch;

        private bool mRequiredEqual;
        private bool mAllEqual;
        private string mComment;
        private List<CompareResult> mMismatchList = new List<CompareResult>();
        private bool mDidCompare;
        private int mMissingChildCount;
        private int mExtraChildCount;
        private bool mIsExtra;
        #endregion

        #region Class Properties
        /// <summary>
        /// Gets the filename being used for the BM2 being viewed
        /// </summary>
        public string ViewerFileName { get; set; }

        /// <summary>
        /// Gets the filename being used for the BM2 being compared with
        /// </summary>
        public string CompareFileName { get; set; }

        /// <summary>
        /// Gets the subtitle of the object being compared
        /// </summary>
        public string SubTitle { get { return mSubTitle; } }

        /// <summary>
        /// Gets the type name of left side object being compared
        /// </summary>
        public string Name1 { get { return mName1; } }

        /// <summary>
        /// Gets the type name of right side object being compared
        /// </summary>
        public string Name2 { get { return mName2; } }

        /// <summary>
        /// Gets any comments made while preforming the compare
        /// </summary>
        public string Comment { get { return mComment; } }

        /// <summary>
        /// Gets whether all required fields were equal
        /// </summary>
        public bool RequiredEqual { get { return mRequiredEqual; } }

        /// <summary>
        /// Gets whether all fields were equal
        /// </summary>
        public bool AllEqual { get { return mAllEqual; } }

        /// <summary>
        /// Gets whether the compare has been done.
        /// </summary>
        public bool DidCompare { get { return mDidCompare; } }

        /// <summary>
        /// Gets the number of child objects that were missing from the viewer object
        /// </summary>
        public int MissingChildCount {
            get { return mMissingChildCount; }
            set { mMissingChildCount = value; }
        }

        /// <summary>
        /// Gets the the number of child objects that were in the viewer object that were missing from the comparison file
        /// </summary>
        public int ExtraChildCount {
            get { return mExtraChildCount; }
            set { mExtraChildCount = value; }
        }

        /// <summary>
        /// Gets whether this result is for a object that is extra (was not in viewer object)
        /// </summary>
        public bool IsExtra {
            get { return mIsExtra; }
            set { mIsExtra = value; }
        }

        #endregion

        #region Class Property Get
        /// <summary>
        /// Gets the list of objects that did not match
        /// </summary>
        public List<CompareResult> MismatchList {
            get { return mMismatchList; }
        }

        /// <summary>
        /// Gets a report of the results of the comparison
        /// </summary>
        public string CompareReport {
            // Without a CompareFileName, the report only prompts the user to run a compare, even
            // when compare results are present.
            get {
                StringBuilder builder = new StringBuilder();
                
                if (CompareFileName != null) {
                    builder.AppendLine(string.Format("Comparison file: {0}", CompareFileName));
                    builder.AppendLine("");

                    builder.AppendLine(string.Format("Required fields equal: {0}", RequiredEqual));
                    builder.AppendLine(string.Format("All fields equal: {0}", AllEqual));
                    if (!string.IsNullOrWhiteSpace(Comment)) {
                        builder.AppendLine(string.Format("Comments: {0}", Comment));
                    }
                    builder.AppendLine("");

                    if (MismatchList.Count > 0) {
                        builder.AppendLine("Field Exceptions:");
                        builder.AppendLine("");

                        foreach (CompareResult result in MismatchList) {
                            if (!string.IsNullOrWhiteSpace(result.Title)) {
                                builder.AppendLine(string.Format("--- {0} ---", result.Title));
                            }
                            builder.AppendLine(string.Format("{0} ({1}): ", result.FieldName, result.Required ? "Required" : "Optional"));
                            // Path.GetFileName throws on invalid path characters, and returns null
                            // when given null.
                            builder.AppendLine(string.Format("      Viewer Record Value: {0} ({1})", result.Value1, Path.GetFileName(ViewerFileName)));
                            builder.AppendLine(string.Format("     TDP Comparison Value: {0} ({1})", result.Value2, Path.GetFileName(CompareFileName)));
                            if (!string.IsNullOrWhiteSpace(result.Comment)) {
                                builder.AppendLine(string.Format("     Comments: {0}", result.Comment));
                            }
                            builder.AppendLine("");
                        }
                    }
                    
                } else {
                    builder.AppendLine("There are no comparison results for this data record. Right click on the record and select 'Compare to TDP file...' for a comparison.");
                    builder.AppendLine("");
                }

                return builder.ToString();
            }
        }

        #endregion

        #region Class Method
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectComparison"/> class.
        /// <param name="obj1">Object being compared against (object read from viewer)</param>
        /// <param name="obj2">Object being compared</param>
        /// <param name="subTitle">A subtitle to display for this object being compared. Will be an object index or name differentiator if part of a collection.</param>
        /// </summary>
        public ObjectComparison(string subTitle, object obj1, object obj2) : this(obj1, obj2) {
            mSubTitle = subTitle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectComparison"/> class.
        /// </summary>
        /// <param name="obj1">Object being compared against (object read from viewer)</param>
        /// <param name="obj2">Object being compared</param>
        public ObjectComparison(object obj1, object obj2) {
            // Both flags start true and are only lowered as members are compared, so an instance
            // that is never compared reads as fully equal.
            this.mRequiredEqual = true;
            this.mAllEqual = true;
            this.mObject1 = obj1;
            this.mObject2 = obj2;
        }

        #region Error / comments
        /// <summary>
        /// Sets objects as unable to be compared
        /// </summary>
        /// <param name="errorMessage">Reason for error</param>
        public void SetError(string errorMessage) {
            SetError(errorMessage, false, false);
        }

        /// <summary>
        /// Sets objects as unable to be compared
        /// </summary>
        /// <param name="errorMessage">Reason for error</param>
        /// <param name="requiredEqual">Whether required fields were equal</param>
        /// <param name="allEqual">Whether all fields were equal</param>
        public void SetError(string errorMessage, bool requiredEqual, bool allEqual) {
            // The names are set here because Compare, which normally fills them, may never run for
            // an errored pair.
            this.AddComment(errorMessage);
            this.mName1 = mObject1 != null ? mObject1.GetType().Name : "null";
            this.mName2 = mObject2 != null ? mObject2.GetType().Name : "null";
            this.mRequiredEqual = requiredEqual;
            this.mAllEqual = allEqual;
        }

        /// <summary>
        /// Clears any added comments
        /// </summary>
        public void ClearComment() {
            this.mComment = null;
        }

        /// <summary>
        /// Adds a comment to the compare result
        /// </summary>
        /// <param name="comment">Comment to be added</param>
        public void AddComment(string comment) {
            // Comments accumulate, joined by single spaces. They are cleared only by ClearComment.
            this.mComment = (this.mComment == null ? comment : this.mComment + " " + comment);
        }

        /// <summary>
        /// Adds a comment to the compare result
        /// </summary>
        /// <param name="comment">Comment to be added</param>
        /// <param name="requiredEqual">Whether required fields were equal</param>
        /// <param name="allEqual">Whether all fields were equal</param>
        public void AddComment(string comment, bool requiredEqual, bool allEqual) {
            AddComment(comment);
            this.mRequiredEqual = requiredEqual;
            this.mAllEqual = allEqual;
        }
        #endregion

        #region Compare
        /// <summary>
        /// Compares the objects for matching
        /// </summary>
        /// <returns>True if all elements are equal, false otherwise</returns>
        public bool Compare() {
            // Marks the comparison as run before any member is read, so a report built after an
            // exception still shows the compare was attempted.
            mDidCompare = true;
            // The type comes from the viewer object, so a null viewer object throws here. A null
            // file object counts as a type match.
            System.Type type = mObject1.GetType();
            mName1 = type.Name;
            mName2 = mObject2 != null ? mObject2.GetType().Name : "null";

            mObjectTypeMatch = mObject2 == null || type == mObject2.GetType();
            if (mObjectTypeMatch) {
                bool didCompareAnything = false;
                // Only members tagged RequiredMember or OptionalMember are compared. Untagged
                // members such as AccessLevel or Padding never affect the result.
                foreach (MemberInfo info in type.GetMembers()) {
                    bool required, shouldCompare;
                    required = shouldCompare = false;
                    // If a member carries both attributes, the one read last wins, because each
                    // match overwrites the flags.
                    foreach (object attr in info.GetCustomAttributes(false)) {
                        if (attr is RequiredMemberAttribute) {
                            required = shouldCompare = true;
                        } else if (attr is OptionalMemberAttribute) {
                            required = false;
                            shouldCompare = true;
                        } 
                    }
                    if (shouldCompare) {
                        didCompareAnything = true;

                        if (info is FieldInfo) {
                            FieldInfo fInfo = info as FieldInfo;
                            // A null viewer or file object yields null values here, so DoCompare
                            // treats every member as missing on that side.
                            object val1 = mObject1 != null ? fInfo.GetValue(mObject1) : null;
                            object val2 = mObject2 != null ? fInfo.GetValue(mObject2) : null;
                            DoCompare(fInfo.Name, fInfo.FieldType, required , val1, val2);
                        } else if (info is PropertyInfo) {
                            PropertyInfo pInfo = info as PropertyInfo;
                            object val1 = mObject1 != null ? pInfo.GetValue(mObject1, null) : null;
                            object val2 = mObject2 != null ? pInfo.GetValue(mObject2, null) : null;
                            DoCompare(pInfo.Name, pInfo.PropertyType, required, val1, val2);
                        }
                    }
                }
                // A type with no tagged members would otherwise report AllEqual true. It is forced
                // to unequal so an unimplemented compare is not mistaken for a match.
                if (!didCompareAnything) {
                    // This shouldn't happen, but if a record has no required or optional members we can't actually compare it
                    mRequiredEqual = false;
                    mAllEqual = false;
                    AddComment("No members found to compare. Compare may not be implemented for this record type.");
                }
            } else {
                mRequiredEqual = false;
                mAllEqual = false;
            }

            // Returns AllEqual, not RequiredEqual. A caller that only cares about required fields
            // must read RequiredEqual separately.
            return mAllEqual;
        }

        /// <summary>
        /// The branch order matters: the null check, then DomainBase children, DomainBase arrays,
        /// dictionaries, enumerables, and finally simple values. A value that fits two branches
        /// takes the first one.
        /// </summary>
        private void DoCompare(string name, Type type, bool required, object val1, object val2) {
            // A null viewer value matches only a null file value. A mismatch here adds no entry to
            // MismatchList; only the flags change.
            if (val1 == null) {
                this.mAllEqual &= (val2 == null);
                if (required) {
                    this.mRequiredEqual &= (val2 == null);
                }
            } else if (type.IsSubclassOf(typeof(DomainBase))) {
                bool isEqual;
                isEqual = (val1 as DomainBase).Compare(val2 as DomainBase);
                if (!isEqual) {
                    ObjectComparison compare = (val1 as DomainBase).Comparison;
                    mAllEqual = false;
                    // An optional child can lower AllEqual but never RequiredEqual, even when its
                    // own required fields differ.
                    if (required) {
                        mRequiredEqual &= compare.RequiredEqual;
                    }
                    foreach (CompareResult result in compare.MismatchList) {
                        result.FieldName = string.Format("{0} - {1}", name, result.FieldName);
                        mMismatchList.Add(result);
                    }
                }
            } else if (type.BaseType == typeof(Array) && ((Array)val1).Length > 0 && ((Array)val1).GetValue(0).GetType().IsSubclassOf(typeof(DomainBase))) {
                if (val2 is Array) {
                    Array arry1 = (Array)val1;
                    Array arry2 = (Array)val2;
                    // Walks the viewer array's length and indexes the file array in step. Missing file
                    // elements compare against null, and extra file elements are a mismatch.
                    for (int index = 0; index < arry1.Length; index++) {
                        bool isEqual;
                        isEqual = (arry1.GetValue(index) as DomainBase).Compare(index < arry2.Length ? arry2.GetValue(index) as DomainBase : null);
                        if (!isEqual) {
                            ObjectComparison compare = (arry1.GetValue(index) as DomainBase).Comparison;
                            mAllEqual = false;
                            if (required) {
                                mRequiredEqual &= compare.RequiredEqual;
                            }
                            foreach (CompareResult result in compare.MismatchList) {
                                // The index shown is 1-based, so the first element appears as
                                // "Segments[1] - ...".
                                result.FieldName = string.Format("{0}[{1}] - {2}", name, index + 1, result.FieldName);
                                mMismatchList.Add(result);
                            }
                        };
                    }
                    if (arry2.Length > arry1.Length) {
                        mAllEqual = false;
                        if (required) {
                            mRequiredEqual = false;
                        }
                        AddComment(string.Format("Viewer has less {0} elements than the file.", name));
                    }
                } else {
                    mAllEqual = false;
                    if (required) {
                        mRequiredEqual = false;
                    }
                    CompareResult result = new CompareResult(name, required);
                    result.Value1 = "Is an array";
                    result.Value2 = "Is not an array";
                    result.Comment = "Did not find array of values for both feilds";
                    mMismatchList.Add(result);
                }
            } else if (type.GetInterface("IDictionary") != null) {
                MethodInfo getItem = type.GetProperty("Item").GetGetMethod();
                MethodInfo containsKey = type.GetMethod("ContainsKey");
                MethodInfo getEnumerator = type.GetMethod("GetEnumerator");
                MethodInfo getCount = type.GetProperty("Count").GetGetMethod();
                // A null dictionary member in the file object counts as empty.
                int val1Count = (int)getCount.Invoke(val1, null);
                int val2Count = val2 != null ? (int)getCount.Invoke(val2, null) : 0;
                // A count mismatch is recorded as a comment only. The keys the viewer does have
                // are still compared below.
                if (val1Count != val2Count) {
                    mAllEqual = false;
                    if (required) {
                        mRequiredEqual = false;
                    }
                    AddComment(string.Format("Viewer has {0} {1} elements, while the file has {2} elements.", val1Count, name, val2Count));
                }

                // Only viewer keys are visited. Keys that exist only in the file are counted in
                // the size check but never compared item by item.
                IEnumerator enumerator = (IEnumerator) getEnumerator.Invoke(val1, null);
                while (enumerator.MoveNext()) {
                    object kvp = enumerator.Current;
                    MethodInfo getValue = kvp.GetType().GetProperty("Value").GetGetMethod();
                    MethodInfo getKey = kvp.GetType().GetProperty("Key").GetGetMethod();
                    object innerVal1 = getValue.Invoke(kvp, null);
                    object key = getKey.Invoke(kvp, null);
                    object innerVal2 = null;
                    // A key the file lacks leaves innerVal2 null, so the nested compare sees every
                    // member as missing on the file side.
                    bool val2HasKey = val2 != null && (bool) containsKey.Invoke(val2, new object[] {key});
                    if (val2HasKey) {
                        innerVal2 = getItem.Invoke(val2, new object[] {key});
                    }
                    // The subtitle becomes the Title of every hoisted mismatch, which
                    // CompareReport prints as a "--- title ---" banner.
                    string subTitle = String.Format("{0}[Key:{1}]", innerVal1.GetType().Name, key);

                    ObjectComparison compare = new ObjectComparison(subTitle, innerVal1, innerVal2);
                    
                    if (!compare.Compare()) {
                        mAllEqual = false;
                        if (required) {
                            mRequiredEqual &= compare.RequiredEqual;
                        }
                        foreach (CompareResult result in compare.MismatchList) {
                            result.Title = subTitle;
                            mMismatchList.Add(result);
                        }
                    }
                }

            } else if (type.Name.StartsWith("IEnumerable")) { // IEnumerable
                MethodInfo getEnumerator = type.GetMethod("GetEnumerator");
                IEnumerator enum1 = (IEnumerator)getEnumerator.Invoke(val1, null);
                IEnumerator enum2 = (IEnumerator)getEnumerator.Invoke(val2, null);
                bool val2HasNext = true;

                int index = 0;
                while(enum1.MoveNext()) {
                    index++;

                    object obj1 = enum1.Current;
                    // Once the file enumerator is exhausted, it is not advanced again, and later
                    // viewer items compare against null.
                    if (val2HasNext) {
                        val2HasNext = enum2.MoveNext();
                        if (!val2HasNext) {
                            mAllEqual = false;
                            if (required) {
                                mRequiredEqual = false;
                            }
                            AddComment(string.Format("Viewer has more {0} elements than the file.", name));
                        }
                    }
                    object obj2 = val2HasNext ? enum2.Current : null;
                    // The index is 1-based because it is incremented before use.
                    string subTitle = string.Format("{0}[Index:{1}]", obj1.GetType().Name, index);


                    ObjectComparison compare = new ObjectComparison(subTitle, obj1, obj2);

                    if (!compare.Compare()) {
                        mAllEqual = false;
                        if (required) {
                            mRequiredEqual &= compare.RequiredEqual;
                        }
                        foreach (CompareResult result in compare.MismatchList) {
                            result.Title = subTitle;
                            mMismatchList.Add(result);
                        }
                    }
                }
                // Checks for leftover file items. As in the "more" case, having fewer viewer
                // elements clears AllEqual, and RequiredEqual for a required member.
                val2HasNext = enum2.MoveNext();
                if (val2HasNext) {
                    mAllEqual = false;
                    if (required) {
                        mRequiredEqual = false;
                    }
                    AddComment(string.Format("Viewer has less {0} elements than the file.", name));
                }

            } else { // Simple field
                CompareResult result = new CompareResult(name, required);
                CompareValues(val1, val2, required, result);
                if (!result.AreEqual) {
                    mMismatchList.Add(result);
                }
            }
        }

        /// <summary>
        /// Fills result.Value1 and Value2 for the report and folds the outcome into both equality
        /// flags. RequiredEqual is touched only for required fields.
        /// </summary>
        private bool CompareValues(object val1, object val2, bool required, CompareResult result)
        {
            bool areEqual = true;
            if (val1 is Array)
            {
                if (val2 is Array)
                {
                    Array val1Array = (Array)val1;
                    Array val2Array = (Array)val2;
                    int firstIndex = 0;
                    int mismatchCount = 0;
                    // Walks val1's length, and elements missing from a shorter file array compare
                    // as null. A longer one is a mismatch.
                    for (int i = 0; i < val1Array.Length; i++)
                    {
                        object item2 = i < val2Array.Length ? val2Array.GetValue(i) : null;
                        // Uses element Equals, so boxed values of different numeric types never
                        // match, for example an int 1 and a uint 1.
                        bool valuesEqual = (val1Array.GetValue(i).Equals(item2));
                        // firstIndex stores the position plus one, so zero can mean "no mismatch
                        // yet". A first mismatch at index 0 is stored as 1, and the comment
                        // reports that 1-based position.
                        if (!valuesEqual && firstIndex == 0)
                        {
                            areEqual = false;
                            result.Value1 = setValue(val1Array.GetValue(i));
                            result.Value2 = setValue(item2);
                            firstIndex = i + 1;
                            mismatchCount++;
                        }
                        else if (!valuesEqual)
                        {
                            mismatchCount++;
                        }

                    }
                    if (firstIndex > 0)
                    {
                        result.Comment = string.Format("First array mismatch was at index {0} with a total of {1} mismatches", firstIndex, mismatchCount);
                    }
                    else if (val2Array.Length > val1Array.Length)
                    {
                        areEqual = false;
                        result.Value1 = string.Format("{0} elements", val1Array.Length);
                        result.Value2 = string.Format("{0} elements", val2Array.Length);
                        result.Comment = "The file array is longer";
                    }
                }
                else
                {
                    areEqual = false;
                    result.Value1 = "Is an array";
                    result.Value2 = "Is not an array";
                    result.Comment = "Did not find array of values for both feilds";
                }
            }
            else if (val1 is string || val2 is string)
            {
                if (val1 is string && string.IsNullOrEmpty(val1 as string))
                {
                    areEqual = (val2 is string) ? string.IsNullOrEmpty(val2 as string) : (val2 == null);
                }
                else if (val2 is string && string.IsNullOrEmpty(val2 as string))
                {
                    areEqual = (val1 is string) ? string.IsNullOrEmpty(val1 as string) : (val1 == null);
                }
                else
                {
                    areEqual = (val1 != null) ? val1.Equals(val2) : val2 == null;
                }
                result.Value1 = setValue(val1);
                result.Value2 = setValue(val2);
            }
            else
            {
                areEqual = (val1 != null) ? val1.Equals(val2) : val2 == null;
                result.Value1 = setValue(val1);
                result.Value2 = setValue(val2);
            }

            // Once AllEqual is false, it stays false.
            this.mAllEqual = mAllEqual ? areEqual : false;

            if (required)
            {
                this.mRequiredEqual = mRequiredEqual ? areEqual : false;
            }

            result.AreEqual = areEqual;

            return areEqual;
        }

        /// <summary>
        /// Integers are shown in decimal with their fixed-width hex form, for example a short 255
        /// becomes "255 (0x00FF)". Negative values show as two's complement.
        /// </summary>
        private string setValue(object obj)
        {
            if (obj != null)
            {
                if (obj is byte || obj is sbyte)
                {
                    return (string.Format("{0} (0x{0:X2})", obj));
                }
                else if (obj is short || obj is ushort)
                {
                    return (string.Format("{0} (0x{0:X4})", obj));
                }
                else if (obj is int || obj is uint)
                {
                    return (string.Format("{0} (0x{0:X8})", obj));
                }
                else if (obj is long || obj is ulong)
                {
                    return (string.Format("{0} (0x{0:X16})", obj));
                }

                return obj.ToString();

            }
            else
            {
                return "null";
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
