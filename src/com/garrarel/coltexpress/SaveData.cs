/*
 * Holds named settings as typed values, each marked for local storage, the server, or both, and
 * moves them between three forms. ReadBinary and WriteBinary use a binary layout: an entry count,
 * then key, type code, save-type code and value for each entry, so the two must keep the same
 * order. PostData writes server-bound entries as a JSON object whose values are
 * "type;savetype;value" strings. The Hashtable constructor reads that string form back from the
 * "data"/"ColtExpress" section. Entries that fail there are asked to be deleted on the server
 * through key arrays built by DeleteAllDataJson.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using OptimizedSerialization;
using BelmeZa;

namespace com.garrarel.coltexpress
{

    
    public class SaveData : IOptzSerializable
    {
        /// <summary>
        /// PostData skips Local entries and posts Server and Both; the binary form keeps every
        /// entry whatever its save type.
        /// </summary>
        public enum ESaveType
        {
            Local,
            Server,
            Both
        }

        /// <summary>
        /// These numbers are stored in both the binary and the string form, so changing one would
        /// misread data already saved.
        /// </summary>
        private enum ESupportedType
        {
            Unknown = -1,
            Int = 0,
            Float = 1,
            String = 2,
            Boolean = 3,
            Long = 4
        }

        /// <summary>
        /// Object has to hold a boxed int, long, float, string or bool; anything else makes
        /// WriteBinary throw.
        /// </summary>
        public struct SavedObject
        {
            public ESaveType SaveType;
            public object Object;
        }
        public Dictionary<string, SavedObject> SavedObjects;

        public SaveData()
        {
            SavedObjects = new Dictionary<string, SavedObject>();
        }

        /// <summary>
        /// Expects aJsonData["data"]["ColtExpress"] to be nested Hashtables; a null at any level
        /// logs and leaves the dictionary empty, and a value of another type there throws
        /// InvalidCastException on the cast.
        /// </summary>
        public SaveData(Hashtable aJsonData)
        {
            SavedObjects = new Dictionary<string, SavedObject>();
            if (aJsonData == null)
            {
                UnityEngine.Debug.LogError("SaveData::SaveData > aJsonData is Null !!!");
                return;
            }

            Hashtable lDataPart = (Hashtable)aJsonData["data"];
            if (lDataPart == null)
            {
                UnityEngine.Debug.LogWarning("SaveData::SaveData > no data in Hashtable at the key\"data\"");
                return;
            }

            Hashtable lGameData = (Hashtable)lDataPart["ColtExpress"];

            if (lGameData == null)
            {
                UnityEngine.Debug.LogWarning("OnlineProfileData::OnlineProfileData > no data in Hashtable at the key\"ColtExpress\"");
                return;
            }

            foreach (DictionaryEntry entry in lGameData)
            {
                // Entries that have fewer than three ';' parts are asked to be removed
                // from the server rather than loaded.
                if (CheckValiePairKeyValue(entry))
                {
                    SavedObject lSavData = ConvertStringToData((string)entry.Value);
                    // A result with a null Object is dropped; a parse error or unknown type code
                    // in ConvertStringToData throws out of this constructor and stops the loop.
                    if (lSavData.Object != null)
                        SavedObjects[entry.Key.ToString()] = lSavData;
                }      
                else
                {
                    // Each bad key sends its own removal request, e.g. key "foo" posts the array
                    // ["foo"].
                    MonoSingleton<DoWAccountManager>.Instance.RemovePlayerGameData(DeleteAllDataJson(new List<string>() { entry.Key.ToString() }));
                }
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a boxed short or double, for example, comes back
        /// Unknown.
        /// </summary>
        private ESupportedType GetType(SavedObject obj)
        {
            Type lType = obj.Object.GetType();
            if (lType == typeof(int))
                return ESupportedType.Int;
            if (lType == typeof(float))
                return ESupportedType.Float;
            if (lType == typeof(bool))
                return ESupportedType.Boolean;
            if (lType == typeof(string))
                return ESupportedType.String;
            if (lType == typeof(long))
                return ESupportedType.Long;

            return ESupportedType.Unknown;
        }

        public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
        {
            // Clearing first makes the dictionary hold exactly what the stream contains.
            SavedObjects.Clear();
            int lCount;
            OptzSerializer<int>.Read(aInput, out lCount);
            for (int i = 0; i < lCount; i++)
            {
                string lKey;
                OptzSerializer<string>.Read(aInput, out lKey);
                int lEnumAsInt;
                OptzSerializer<int>.Read(aInput, out lEnumAsInt);
                // The type code decides how the following value is read; a code outside the five
                // known ones throws and leaves the entries read so far in the dictionary.
                ESupportedType lType = (ESupportedType)lEnumAsInt;
                OptzSerializer<int>.Read(aInput, out lEnumAsInt);
                ESaveType lSavedType = (ESaveType)lEnumAsInt;
                SavedObject lSavedObj = new SavedObject();
                lSavedObj.SaveType = lSavedType;

                switch (lType)
                {
                    case ESupportedType.Int:
                        int lIntValue;
                        OptzSerializer<int>.Read(aInput, out lIntValue);
                        lSavedObj.Object = lIntValue;
                        break;
                    case ESupportedType.Long:
                        long lLongValue;
                        OptzSerializer<long>.Read(aInput, out lLongValue);
                        lSavedObj.Object = lLongValue;
                        break;
                    case ESupportedType.Float:
                        float lFloatValue;
                        OptzSerializer<float>.Read(aInput, out lFloatValue);
                        lSavedObj.Object = lFloatValue;
                        break;
                    case ESupportedType.Boolean:
                        bool lBoolValue;
                        OptzSerializer<bool>.Read(aInput, out lBoolValue);
                        lSavedObj.Object = lBoolValue;
                        break;
                    case ESupportedType.String:
                        string lStringValue;
                        OptzSerializer<string>.Read(aInput, out lStringValue);
                        lSavedObj.Object = lStringValue;
                        break;
                    default :
                        throw new ArgumentOutOfRangeException();
                }
                // A repeated key in the stream keeps the later value.
                SavedObjects[lKey] = lSavedObj;
            }
            return this;
        }

        public void WriteBinary(BinaryWriter aOutput)
        {
            // The count comes first because ReadBinary uses it to know how many records follow.
            OptzSerializer<int>.Write(aOutput, SavedObjects.Count);
            foreach (var kv in SavedObjects)
            {
                OptzSerializer<string>.Write(aOutput, kv.Key);
                ESupportedType lType = GetType(kv.Value);
                // When this throws, the entries before the bad one have already been written to
                // aOutput.
                if (lType == ESupportedType.Unknown)
                    throw new ArgumentException("SaveData - Unknown type for key " + kv.Key);
                OptzSerializer<int>.Write(aOutput, (int)lType);
                OptzSerializer<int>.Write(aOutput, (int)kv.Value.SaveType);
                switch (lType)
                {
                    case ESupportedType.Int:
                        OptzSerializer<int>.Write(aOutput, (int)kv.Value.Object);
                        break;
                    case ESupportedType.Long:
                        OptzSerializer<long>.Write(aOutput, (long)kv.Value.Object);
                        break;
                    case ESupportedType.Float:
                        OptzSerializer<float>.Write(aOutput, (float)kv.Value.Object);
                        break;
                    case ESupportedType.String:
                        OptzSerializer<string>.Write(aOutput, (string)kv.Value.Object);
                        break;
                    case ESupportedType.Boolean:
                        OptzSerializer<bool>.Write(aOutput, (bool)kv.Value.Object);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int CurVersion { get { return 2; } }

        /// <summary>
        /// Example: key "gold" holding int 50 with SaveType Server gives {"gold":"0;1;50"}; with no
        /// server-bound entries the result is "{}".
        /// </summary>
        public string PostData()
        {
            StringBuilder lFields = new StringBuilder("{");
            foreach (KeyValuePair<string, SavedObject> saved in SavedObjects)
            {
                if (saved.Value.SaveType == ESaveType.Local)
                    continue;
                // Keys longer than 32 characters are logged but still posted.
                if (saved.Key.Length > 32)
                {
                    Debug.LogError("SaveData::PostData - Key " + saved.Key + " is too long");
                }
                // Backslashes are escaped before quotes; in the other order, the backslash added
                // for each quote would be doubled. Keys are written unescaped.
                lFields.AppendFormat("\"{0}\":\"{1}\"", saved.Key, ConvertDataToString(saved.Value).Replace("\\", "\\\\").Replace("\"", "\\\""));
                lFields.Append(",");
            }
            // Removes the comma after the last field; a length of 1 means only "{" was written.
            if (lFields.Length > 1)
                lFields.Remove(lFields.Length - 1, 1);
            lFields.Append("}");
            return lFields.ToString();
        }

        private bool CheckValiePairKeyValue(DictionaryEntry aEntry)
        {
            // The limit of three parts keeps any further ';' inside the last part, so "2;1;a;b"
            // still counts as three parts.
            string[] pairs = aEntry.Value.ToString().Split(new char[] { ';' }, 3);

            return pairs.Length == 3;
        }

        /// <summary>
        /// A string value holding ';' is read back whole, as splitting stops at the third part.
        /// </summary>
        private string ConvertDataToString(SavedObject obj)
        {
            ESupportedType lType = GetType(obj);
            // Example: a float 1.5 marked Both becomes "1;2;1.5", and under a culture with a comma
            // decimal separator it becomes "1;2;1,5".
            return ((int)lType).ToString() + ";" + ((int)obj.SaveType).ToString() + ";" + obj.Object.ToString();
        }

        private SavedObject ConvertStringToData(string s)
        {
            string[] split = s.Split(new char[] { ';' }, 3);
            if (split.Length != 3)
            {
                Debug.LogError("SaveData::ConvertStringToData - Cannot convert string to obj");
                return new SavedObject();
            }

            SavedObject lRes = new SavedObject();
            // Both codes go through int.Parse, which throws on non-numeric text; the save-type
            // number is cast without a range check.
            lRes.SaveType = (ESaveType)int.Parse(split[1]);
            ESupportedType lType = (ESupportedType)int.Parse(split[0]);
            switch (lType)
            {
                case ESupportedType.Int:
                    lRes.Object = int.Parse(split[2]);
                    break;
                case ESupportedType.Long:
                    lRes.Object = long.Parse(split[2]);
                    break;
                case ESupportedType.Float:
                    // ToString uses the current culture, so either decimal separator is accepted
                    // before falling back to the current culture's own format.
                    float lFloatValue;
                    if (float.TryParse(split[2].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lFloatValue))
                        lRes.Object = lFloatValue;
                    else
                        lRes.Object = float.Parse(split[2]);
                    break;
                case ESupportedType.String:
                    // The third part is taken whole, including any ';' it holds.
                    lRes.Object = (split[2]);
                    break;
                case ESupportedType.Boolean:
                    // bool.Parse accepts the "True" and "False" text that bool.ToString writes, in
                    // any letter case.
                    lRes.Object = bool.Parse(split[2]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return lRes;
        }

        /// <summary>
        /// Lists every key whatever its save type, e.g. ["gold","music"], or "[]" when the
        /// dictionary is empty.
        /// </summary>
        public string DeleteAllData()
        {

            StringBuilder lFields = new StringBuilder("[");
            foreach (KeyValuePair<string, SavedObject> saved in SavedObjects)
            {
                lFields.AppendFormat("\"{0}\"", saved.Key);
                lFields.Append(",");
            }
            if (lFields.Length > 1)
                lFields.Remove(lFields.Length - 1, 1);
            lFields.Append("]");


            return lFields.ToString();
        }

        /// <summary>
        /// Builds the same array format for a given key list, e.g. ["a","b"]; the Hashtable
        /// constructor calls it with a single key.
        /// </summary>
        public static string DeleteAllDataJson(List<string> keys)
        {

            StringBuilder lFields = new StringBuilder("[");
            foreach (string key in keys)
            {
                lFields.AppendFormat("\"{0}\"", key);
                lFields.Append(",");
            }
            lFields.Remove(lFields.Length - 1, 1);
            lFields.Append("]");


            return lFields.ToString();
        }
    }
    
}
