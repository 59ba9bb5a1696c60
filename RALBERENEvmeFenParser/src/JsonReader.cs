/*
 * Turns a JSON text stream into the parser's ReaderObject and ReaderArray trees by pulling tokens
 * one at a time from a Newtonsoft JsonTextReader. Read dispatches on the first token and hands
 * containers to ReadObject and ReadArray. Those two recurse into each other through the same
 * shared token cursor, so each call consumes the tokens of one value. FindFirstOf moves that
 * cursor forward to a wanted property before a Read. When Preserve is on, each container also
 * builds a Source string holding an indented text rendering of what it read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RALBEREN.EvmeFen.Parser
{
   internal class JsonReader : Reader
   {
      /// <summary>
      /// The single token cursor shared by every read method; each GetNextToken call advances it,
      /// so the order of calls decides which value each method sees.
      /// </summary>
      private readonly JsonTextReader mJsonTextReader;

      /// <summary>
      /// When pDisposeInput is true, the input is queued for disposal and CloseInput makes the JSON
      /// reader close it too; otherwise the caller keeps ownership of the input.
      /// </summary>
      internal JsonReader(System.IO.TextReader pInput, bool pDisposeInput, bool pPreserve)
      {
         _Preserve = pPreserve;
         if (pDisposeInput) ObjectsToDispose.Push(pInput);
         Input = pInput;
         mJsonTextReader = new JsonTextReader(pInput) { CloseInput = pDisposeInput };
         ObjectsToDispose.Push(mJsonTextReader);
      }

      public bool Preserve => _Preserve;
      private bool _Preserve;
      private void _SetPreserve(bool v) { _Preserve = v; }

      /// <summary>
      /// Gives the JSON reader's current line and column as text, for example "line=3,
      /// position=14".
      /// </summary>
      public override string Position => mJsonTextReader == null ? string.Empty : $"line={mJsonTextReader.LineNumber}, position={mJsonTextReader.LinePosition}";

      /// <summary>
      /// End of input and any exception thrown while reading both become JsonToken.None, so
      /// malformed JSON ends every read loop the same way a finished stream does.
      /// </summary>
      private JsonToken GetNextToken()
      {
         try
         {
            return mJsonTextReader.Read() ?
               mJsonTextReader.TokenType :
               JsonToken.None;
         }
         catch (Exception)
         {
            return JsonToken.None;
         }

      }

      /// <summary>
      /// Scans for a property whose name is in pLabels, then skips ahead to the next opening brace
      /// or bracket and returns that label, with the cursor just past it. An empty pLabels never
      /// matches, so the whole input is consumed and null comes back, as it does whenever the input
      /// ends first.
      /// </summary>
      protected override string FindFirstOf(ICollection<string> pLabels)
      {
         while (true)
         {
            var token = GetNextToken();
            if (token == JsonToken.None) return null;
            if (token != JsonToken.PropertyName) continue;
            var label = (string)mJsonTextReader.Value;
            if (pLabels.Any() && pLabels.Contains(label)) { while (true) { var val = GetNextToken(); if (val == JsonToken.None) return null; if (val != JsonToken.StartObject && val != JsonToken.StartArray) continue; return label; } }
         }
      }

      public string Text { get; set; }

      /// <summary>
      /// Containers come back as ReaderObject or ReaderArray, a bare property becomes a one-entry
      /// ReaderObject holding its value, end of input gives null, and any other token gives its raw
      /// value.
      /// </summary>
      public override object Read()
      {
         Text = string.Empty;
         var token = GetNextToken();
         switch (token)
         {
            //start object
            case JsonToken.StartObject:  return ReadObject();
            //start array
            case JsonToken.StartArray:   return ReadArray();
            //propery name
            case JsonToken.PropertyName:
               var label = (string)mJsonTextReader.Value;
               var obj = Read();
               var rvobj = new ReaderObject { { label, obj } };
               if (Preserve) rvobj.Source = $"*** {label}: {obj} ***";
               return rvobj;
            case JsonToken.None:
               return null;
            default:
               return mJsonTextReader.Value;
         }
      }

      /// <summary>
      /// Reads members until the matching EndObject, with the StartObject already consumed. Each
      /// PropertyName sets label, and the next value is stored under it. Tokens with no case of
      /// their own, such as strings and nulls, drop out of the switch to the shared add at the
      /// bottom. With Preserve, while Source is still empty an entry "a": 1 is written as three
      /// tabs, "a": 1, a line break and three tabs. Later entries get a " ," and line-break prefix,
      /// and EndObject wraps the whole text in braces.
      /// </summary>
      private ReaderObject ReadObject()
      {
         var obj = new ReaderObject();
         var label = string.Empty;
         while (true)
         {
            var token = GetNextToken();
            switch (token)
            {
               //property name
               case JsonToken.PropertyName:
                  label = (string)mJsonTextReader.Value;
                  continue;
               //start object
               case JsonToken.StartObject:
                  var nestedObj = ReadObject();
                  obj.Add(label, nestedObj);
                  if (Preserve) obj.Source += $"{(obj.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\"{label}\": {nestedObj.Source}\r\n\t\t\t";
                  continue;
               //start array
               case JsonToken.StartArray:
                  var nestedArr = ReadArray();
                  obj.Add(label, nestedArr);
                  if (Preserve) obj.Source += $"{(obj.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\"{label}\": [{nestedArr.Source}]\r\n\t\t\t";
                  continue;
               //end object
               case JsonToken.EndObject:
                  if (Preserve) obj.Source = $"{{{obj.Source}}}";
                  return obj;
               // End of input inside an object returns what was read so far, and Source gets no
               // closing brace.
               case JsonToken.None:
                  return obj;
               //date
               case JsonToken.Date:
                  obj.Add(label, mJsonTextReader.Value);
                  // The date is written to the second, with a literal Z appended whatever the
                  // DateTime's Kind is.
                  var dt = (DateTime)mJsonTextReader.Value;
                  if (Preserve) obj.Source += $"{(obj.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\"{label}\": \"{dt.ToString("yyyy-MM-ddTHH:mm:ss")}Z\"\r\n\t\t\t";
                  continue;
               //simple values
               case JsonToken.Integer:
               case JsonToken.Float:
               case JsonToken.Boolean:
                  obj.Add(label, mJsonTextReader.Value);
                  if (Preserve) obj.Source += $"{(obj.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\"{label}\": {(mJsonTextReader.Value is string ? $"\"{mJsonTextReader.Value}\"" : mJsonTextReader.Value)}\r\n\t\t\t";
                  continue;
            }

            obj.Add(label, mJsonTextReader.Value);
            if (Preserve)
               obj.Source += $"{(obj.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\"{label}\": {(mJsonTextReader.Value is string ? $"\"{mJsonTextReader.Value}\"" : mJsonTextReader.Value)}\r\n\t\t\t";
         }
      }

      /// <summary>
      /// Reads elements until the matching EndArray, with the StartArray already consumed; tokens
      /// without a case, such as nulls and comments, are skipped and add no element.
      /// </summary>
      private ReaderArray ReadArray()
      {
         var array = new ReaderArray();
         while (true)
         {
            var token = GetNextToken();
            switch (token)
            {
               case JsonToken.None: return array;
               case JsonToken.StartObject:
                  var obj = ReadObject();
                  array.Add(obj);
                  if (Preserve) array.Source += $"{(array.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\r\n\t\t\t\t{obj.Source}\r\n\t\t\t\t";
                  continue;
               case JsonToken.StartArray:
                  var arr = ReadArray();
                  array.AddRange(arr);
                  if (Preserve) array.Source += $"{(array.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\t[{arr.Source}]\r\n\t\t\t\t";
                  continue;
               case JsonToken.EndArray:
                  return array;
               case JsonToken.Integer:
               case JsonToken.Float:
               case JsonToken.Date:
               case JsonToken.Boolean:
                  array.Add(mJsonTextReader.Value);
                  if (Preserve) array.Source += $"{(array.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\t\"{mJsonTextReader.Value}\"\r\n\t\t\t\t";
                  continue;
               case JsonToken.String:
                  array.Add(mJsonTextReader.Value);
                  if (Preserve) array.Source += $"{(array.Source.Any() ? " ,\r\n" : string.Empty)}\t\t\t\t{mJsonTextReader.Value}\r\n\t\t\t\t";
                  continue;
               default:
                  continue;
            }
         }
      }

      /// <summary>
      /// For a StreamReader, the share of its base stream already read is scaled to 0–100 and
      /// truncated, so position 2,500 of 10,000 gives 25; any other TextReader reports 0.
      /// </summary>
      public override int PercentComplete => Input is System.IO.StreamReader reader ? (int)(100 * (reader.BaseStream.Position / (double)reader.BaseStream.Length)) : 0;
   }
}
