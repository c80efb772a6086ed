/*
 * A marker attribute with no members beyond its empty constructor.
 */
using System;

namespace Ixrero.Serialization
{
    public class DontSerializeAttribute : Attribute
    {
        public DontSerializeAttribute()
        {
        }
    }
}
