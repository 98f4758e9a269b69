using System;

namespace SourceModel
{
    /// <summary>
    /// The result of resolveType: a modeled type, or the name and namespace of a type outside the
    /// model, marked primitive.
    /// </summary>
    public class SM_TypeInfo
    {
        public SM_Type type;
        public Boolean isPrimitive;
        public String primitiveType;
        public String primitiveNS;
    }
}
