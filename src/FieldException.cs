/*
 * Two exception types: one wraps a failure with a message naming a field, the other carries the
 * index of the failing element.
 */
using System;

namespace RiskOfNoir
{
    public class FieldException : Exception
    {
        public FieldException(string message, Exception innerException) : base(message, innerException)
        {
            
        }
    }
    
    public class ElementException : Exception
    {
        /// <summary>
        /// Index of the element whose check failed.
        /// </summary>
        public int Index { get; }
        
        public ElementException(int index, string message) : base(message)
        {
            Index = index;
        }
    }
}
