using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

namespace SourceModel
{
    /// <summary>
    /// A parameter of a method. Its type is resolved on the first getter call.
    /// </summary>
    public class SM_Parameter : SM_SourceCodeArtifact
    {
        private ParameterSyntax parameter;
        private SM_Project project;
        private SM_TypeInfo typeInfo;

        internal SM_Parameter(ParameterSyntax parameter, SM_Project project)
        {
            this.parameter = parameter;
            this.project = project;
            this.name = parameter.Identifier.ValueText;
        }

        private SM_TypeInfo getTypeInfo()
        {
            // A failed resolution gives null, or an empty SM_TypeInfo the first time only.
            if (typeInfo == null)
                typeInfo = resolveType(parameter.Type, project) ?? new SM_TypeInfo();
            return typeInfo;
        }

        public Boolean isParameterTypePrimitive()
        {
            return getTypeInfo().isPrimitive;
        }

        public String getPrimitiveType()
        {
            return getTypeInfo().primitiveType;
        }

        public SM_Type getParameterType()
        {
            return getTypeInfo().type;
        }
    }
}
