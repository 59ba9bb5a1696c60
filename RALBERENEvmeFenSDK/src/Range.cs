/*
 * An inclusive range where a null Start or End leaves that side unbounded.
 */
using System;


namespace RALBEREN.EvmeFen.SDK
{
   /// <summary>
   /// Basic implementation of Range type
   /// </summary>
   public class Range<T> where T : struct, IComparable<T>
   {
      public T? End;

      public T? Start;

      public bool Includes( T value )
      {
         // With Start 1 and End null, Includes(5) is true.
         return ( !Start.HasValue || value.CompareTo( Start.Value ) >= 0 )
               && ( !End.HasValue || value.CompareTo( End.Value ) <= 0 );
      }
   }
}
